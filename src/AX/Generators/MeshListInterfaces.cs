using System.Collections.Generic;

namespace AX.Generators{
	/// <summary>
	/// A node that holds an ordered list of mesh inputs for other nodes to read.
	/// </summary>
	public interface IMeshListProvider {
		AXParametricObject getPreferredMeshListOutput();
		AXParameter getListMeshInputParameter(int index, bool add);
		List<AXParameter> mlpGetAllMeshInputs();
	}
	
	/// <summary>
	/// Marks a node that reads its meshes from an IMeshListProvider.
	/// </summary>
	public interface IMeshListConsumer {
	}
}
