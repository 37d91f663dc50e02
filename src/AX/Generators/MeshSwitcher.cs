/*
 * Passes through one of two mesh inputs: Mesh A when the A/B flag is true, otherwise Mesh B. The
 * poll binds the flag, both inputs and the output by name. generate checks the chosen input with
 * hasInputMeshReady, clones its upstream meshes, sends them to the output, sets bounds, and builds
 * GameObjects if asked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AX.Generators{
	public class MeshSwitcher : Generator3D, ICustomNode {
		private AXParameter P_onOff;
		private AXParameter P_mesh1;
		private AXParameter P_mesh2;
		
		public MeshSwitcher():base () {}


		public override void initGUIColor() {
			this.GUIColor=new Color32(137, 194, 137, 255);
			this.GUIColorPro=new Color32(137, 225, 137, 255);
			this.ThumbnailColor=new Color(0f, 0.31f, 0.376f);
		}
		
		public override void init_parametricObject () {
			base.init_parametricObject();
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Bool, AXParameter.ParameterType.Input, "A/B"));
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh A"));
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh B"));
			/**NOTE -- THERE CAN ONLY BE ONE output mesh! Output is a MESH!*/
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
		}
		
		public override void pollInputParmetersAndSetUpLocalReferences() {
			base.pollInputParmetersAndSetUpLocalReferences();

			// These names must match those added in init_parametricObject.
			this.P_onOff=this.parametricObject.getParameter("A/B");
			this.P_mesh1=this.parametricObject.getParameter("Mesh A");
			this.P_mesh2=this.parametricObject.getParameter("Mesh B");
			this.P_Output=this.parametricObject.getParameter("Output Mesh");
		}
		
		public override void pollControlValuesFromParmeters() {
			base.pollControlValuesFromParmeters();
		}
		
		public override GameObject generate(bool makeGameObjects,AXParametricObject initiator_po,bool isReplica) {
			if (parametricObject==null) {
				return null;}
			
			// The flag is read straight from the A/B parameter, since
			// pollControlValuesFromParmeters caches nothing here.
			if (this.P_onOff.boolval==true) {
			// An unready chosen input ends generation; the other input is never used as a
			// fallback.
			if (this.parametricObject.hasInputMeshReady("Mesh A") == false) {
			    return null;
			}
		
				List<AXMesh> resultMeshes=new List<AXMesh>();
				
				this.preGenerate();
				
				// The meshes come from the upstream output parameter linked to Mesh A.
				AXParameter selectedParam=this.P_mesh1.DependsOn;
				AXParametricObject param_AXParent= selectedParam.parametricObject;
				
				if (selectedParam.meshes!=null) {
					
					for(int i=0;i<selectedParam.meshes.Count;i++) {
						AXMesh resultMesh=selectedParam.meshes[i].Clone();
						resultMeshes.Add(resultMesh);
					}
					
					this.parametricObject.finishMultiAXMeshAndOutput(resultMeshes,isReplica);
					this.setBoundaryFromAXMeshes(resultMeshes);
					// Branch A passes false as the second argument here, and branch B passes true.
					if (makeGameObjects) {
						return this.parametricObject.makeGameObjectsFromAXMeshes(resultMeshes,false,true);
					}
				}
			} else {
				// Branch B mirrors branch A, reading from Mesh B.
				if (this.parametricObject.hasInputMeshReady("Mesh B")==false) {
					return null;
				}
					
					List<AXMesh> resultMeshes=new List<AXMesh>();
					
					this.preGenerate();
					
					AXParameter selectedParam=this.P_mesh2.DependsOn;
					AXParametricObject param_AXParent= selectedParam.parametricObject;
					if (selectedParam.meshes!=null) {
						
						for(int i=0;i<selectedParam.meshes.Count;i++) {
							AXMesh resultMesh=selectedParam.meshes[i].Clone();
							resultMeshes.Add(resultMesh);
						}
						
						this.parametricObject.finishMultiAXMeshAndOutput(resultMeshes,isReplica);
						this.setBoundaryFromAXMeshes(resultMeshes);
						if (makeGameObjects) {
							return this.parametricObject.makeGameObjectsFromAXMeshes(resultMeshes,true,true);
						}
					}
				
		}
			// Reached when GameObjects are not requested or the chosen upstream output has no mesh
			// list.
			return null;
		}
	}
}
