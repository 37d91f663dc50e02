using System.Collections.Generic;

namespace AX.Generators{
	/// <summary>
	/// Provides a list of mesh slots, the inputs "Mesh 0", "Mesh 1", ... in order, to the nodes
	/// linked to its output.
	/// </summary>
	public class MeshList : Generator3D, IMeshListProvider, ICustomNode {
		
		public MeshList():base () {}


		public override void init_parametricObject () {
			base.init_parametricObject();
			this.P_Output=this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
		}
		
		public AXParametricObject getPreferredMeshListOutput() {
			return this.parametricObject;
		}
		
		/// <summary>
		/// Slot index; with add true the slots up to index are added first, otherwise an index past
		/// the end gives null.
		/// </summary>
		public AXParameter getListMeshInputParameter(int index, bool add) {
			List<AXParameter> slots=this.mlpGetAllMeshInputs();
			while (add && slots.Count<=index) {
				slots.Add(this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh "+slots.Count)));
			}
			if (index<0 || index>=slots.Count) return null;
			return slots[index];
		}
		
		public List<AXParameter> mlpGetAllMeshInputs() {
			return this.parametricObject.getAllInputMeshParameters();
		}
	}
}
