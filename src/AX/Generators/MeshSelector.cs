/*
 * Outputs copies of the meshes linked to one slot of a mesh-list provider, with an optional
 * material override. The slot is either the SelectedMesh value or a random index seeded with that
 * value. The polls bind parameter handles and resolve MeshListPO, which generate needs. generate
 * checks the index, follows the slot's link upstream, clones its meshes and emits them.
 * updateMeshListReference re-resolves the list object on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AX.Generators{
	public class MeshSelector : Generator3D, IMeshListConsumer, ICustomNode {
		public AXParameter P_MeshList;
		public AXParameter P_SelectedMesh;
		public AXParametricObject MeshListPO;
		public AXParameter P_RandomizeSelection;
		public  bool randomizeSelection;
		
		public MeshSelector():base () {}


		public override void initGUIColor() {
			this.GUIColor=new Color32(137, 194, 137, 255);
			this.GUIColorPro=new Color32(137, 225, 137, 255);
			this.ThumbnailColor=new Color(0f, 0.31f, 0.376f);
		}
		
		public override void init_parametricObject () {
			base.init_parametricObject();
			// Init keeps the handles it creates, and the poll only looks up those that are still
			// null.
			this.P_SelectedMesh=this.parametricObject.addParameter(AXParameter.DataType.Int, "SelectedMesh",0);
			this.P_MaterialTool=this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Input, "Override Material"));
			this.P_MeshList=this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh List"));
			/**NOTE -- THERE CAN ONLY BE ONE output mesh! Output is a MESH!*/
			this.P_Output=this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
			this.P_RandomizeSelection = this.parametricObject.addParameter(AXParameter.DataType.Bool, "Random Selection");
		}
		
		public override void pollInputParmetersAndSetUpLocalReferences() {
			base.pollInputParmetersAndSetUpLocalReferences();
			
			if (this.P_MeshList==null) {
				this.P_MeshList=this.parametricObject.getParameter("Mesh List");}
			// A parameter found as "Selected Mesh" is renamed to "SelectedMesh", so it matches
			// init's name; otherwise the spaceless name is looked up.
			this.P_SelectedMesh=this.parametricObject.getParameter("Selected Mesh");
			if (this.P_SelectedMesh != null)
				this.P_SelectedMesh.Name = "SelectedMesh";
			else 
				this.P_SelectedMesh=this.parametricObject.getParameter("SelectedMesh");
			if (this.P_MaterialTool==null)
				this.P_MaterialTool=this.parametricObject.getParameter("Override Material");
			if (this.P_RandomizeSelection == null)
				this.P_RandomizeSelection=this.parametricObject.getParameter("Random Selection");
			if (this.P_Output==null)
				this.P_Output=this.parametricObject.getParameter("Output Mesh");
			// Same material adoption as the repeater: a link copies axMat and axTex, a missing
			// link or object clears them.
			if (this.P_MaterialTool != null) {
				if (this.P_MaterialTool.DependsOn != null) {
							if (this.P_MaterialTool.DependsOn.parametricObject != null) {
									this.parametricObject.axMat = this.P_MaterialTool.DependsOn.parametricObject.axMat;
									this.parametricObject.axTex = this.P_MaterialTool.DependsOn.parametricObject.axTex;
							} else {this.parametricObject.axMat=null;this.parametricObject.axTex=null;}
				} else {this.parametricObject.axMat=null;this.parametricObject.axTex=null;}
			}
			
			if ((this.P_MeshList != null)&&(this.P_MeshList.DependsOn != null)) {
				if (this.P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider) {
					IMeshListProvider meshListInput = this.P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;
					this.MeshListPO=meshListInput.getPreferredMeshListOutput();
					
				} else {
				}
			}
			else {this.MeshListPO=null;}
		}
		
		public override void pollControlValuesFromParmeters() {
			base.pollControlValuesFromParmeters();
			// A missing Random Selection parameter means the index is used as entered.
			this.randomizeSelection = (this.P_RandomizeSelection != null)?this.P_RandomizeSelection.boolval:false;
			
			if ((this.P_MeshList != null)&&(this.P_MeshList.DependsOn != null)) {
				if (this.P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider) {
					IMeshListProvider meshListInput = this.P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;
					this.MeshListPO=meshListInput.getPreferredMeshListOutput();
					
				} else {
				}
			}
		}
		
		/*
		 * Returns true if the object in the param 'name' is part of the input list.
		 */
		private bool hasInputParameterByName(string name) {
			// Linear scan by exact name over this node's own input mesh parameters.
			List<AXParameter> parents=this.parametricObject.getAllInputMeshParameters();
			for (int i=0;i<parents.Count;i++) {
				if (parents[i].Name==name) return true;
			}
			return false;
		}
		public override void connectionMadeWith(AXParameter to_p,AXParameter from_p) {
		}
		
		public override GameObject generate(bool makeGameObjects,AXParametricObject initiator_po,bool isReplica) {
			if (parametricObject==null) {
				return null;}
			
			if (this.MeshListPO==null) {
				return null;
			}
			// Inactive nodes produce nothing.
			if (!this.parametricObject.isActive) {
				return null;
			}
			IMeshListProvider mlp=(this.MeshListPO.generator as IMeshListProvider);
			//get parameters that make up the list of input meshes
			List<AXParameter> meshList=this.MeshListPO.getAllInputMeshParameters();
			
			// The provider's input parameter count bounds the valid index range.
			if (meshList.Count<1) return null;
			//make sure selected mesh is within the number of existing parameters
			int selectedValue;
			// The random pick is seeded with the SelectedMesh value, so the same value always
			// gives the same slot in [0, Count).
			if (this.randomizeSelection) {
				System.Random rnd = new System.Random(P_SelectedMesh.intval);
				selectedValue=rnd.Next(0,meshList.Count);
			} else {
				selectedValue=P_SelectedMesh.intval;
			}
			// An out-of-range manual index, e.g. 5 with 3 slots, produces no output rather than
			// clamping.
			if (selectedValue >= meshList.Count || selectedValue < 0) return null;
			
			List<AXMesh> resultMeshes=new List<AXMesh>();
			
			
			this.preGenerate();
			
			//get the parameter attached to the nth number in the meshlist provider
			AXParameter slot_param=mlp.getListMeshInputParameter(selectedValue, false);
			// A missing slot, or a slot with no upstream link, yields null.
			if (slot_param == null) {
				return null;
			}
			
			AXParameter selectedParam=slot_param.DependsOn;
			if (selectedParam == null) {
				return null;
			}
			AXParametricObject param_AXParent= selectedParam.parametricObject;
			
			//copy meshes, applying any material override
			if (selectedParam.meshes!=null) {
				
				for(int i=0;i<selectedParam.meshes.Count;i++) {
					
					AXMesh resultMesh=selectedParam.meshes[i].Clone();
					// When the override node has a material, it replaces each clone's material;
					// without one, clones keep their own.
					if (this.P_MaterialTool!=null) {
						if (this.P_MaterialTool.DependsOn!=null) {
							// The override material replaces the material of every copied mesh; a linked
							// node with no material leaves the copy its own.
							AXParametricObject materialPO=this.P_MaterialTool.DependsOn.parametricObject;
							if (materialPO!=null && materialPO.axMat!=null && materialPO.axMat.mat!=null)
								resultMesh.mat=materialPO.axMat.mat;
						}
					}
					resultMeshes.Add(resultMesh);
				}
				// Results are emitted only when the upstream meshes list exists.
				this.parametricObject.finishMultiAXMeshAndOutput(resultMeshes,isReplica);
				this.setBoundaryFromAXMeshes(resultMeshes);
				if (makeGameObjects) {
					return this.parametricObject.makeGameObjectsFromAXMeshes(resultMeshes,false,true);
				}
			}
			// Reached when GameObjects are not requested or the upstream output has no mesh list.
			return null;
		}
		
		/// <summary>
		/// With a linked Mesh List, MeshListPO is refreshed and the method returns; with an
		/// unlinked one, MeshListPO is cleared. A missing handle triggers a full re-poll first.
		/// </summary>
		public void updateMeshListReference() {
			if (this.P_MeshList != null) {
				if (this.P_MeshList.DependsOn != null) {
							if (this.P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider) {
								IMeshListProvider meshListInput = this.P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;
								this.MeshListPO=meshListInput.getPreferredMeshListOutput();
							} else {
							}
							return;
				}
			}else {
				this.pollInputParmetersAndSetUpLocalReferences();
				if (this.P_MeshList.DependsOn != null) {
							if (this.P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider) {
								IMeshListProvider meshListInput = this.P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;
								this.MeshListPO=meshListInput.getPreferredMeshListOutput();
							} else {
							}
							return;
				}
			}
			// Reached only when Mesh List exists but has no link.
			this.MeshListPO=null;
		}
	}
}
