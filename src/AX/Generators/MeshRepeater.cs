/*
 * Makes a series of copies of the meshes supplied by a mesh-list provider node. Each copy is
 * placed by a linear step offset, a point on a circle whose radius and angle can grow per step,
 * per-step rotation and scale increments, and Perlin-noise jitter.
 * pollInputParmetersAndSetUpLocalReferences binds parameter handles by name and resolves
 * MeshListPO. pollControlValuesFromParmeters copies parameter values into plain fields with
 * fallbacks. generate reads only those fields, so both polls need to run first. It walks the list
 * once per repeat pass, numbering each placement with one running counter capped at MaxNodes, and
 * outputs the clones as meshes, combined GameObjects, or instantiated copies under a parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AX.Generators{
	public class MeshRepeater : Generator3D, IMeshListConsumer, ICustomNode {
		public AXParameter P_MaxNodes;
		public AXParameter P_RepeatCount;
		public AXParameter P_StepX;
		public AXParameter P_StepY;
		public AXParameter P_StepZ;
		public AXParameter P_StepRotX;
		public AXParameter P_StepRotY;
		public AXParameter P_StepRotZ;
		public AXParameter P_StepScaleX;
		public AXParameter P_StepScaleY;
		public AXParameter P_StepScaleZ;
		public AXParameter P_Radius;
		public AXParameter P_RadiusStep;
		public AXParameter P_StartAngle;
		public AXParameter P_StepAngle;
		public AXParameter P_myOutput;
		public AXParameter P_IgnoreEmpty;
		public AXParameter P_JitterTool;
		public AXParameter P_RelativePositions;
		public AXParameter P_RelativeRotations;
		public AXParameter P_RelativeScales;
		public AXParameter P_RadialRotateMesh;
		public AXParameter P_MeshList;
		/// <summary>
		/// Preferred output object of the provider linked to Mesh List; while it is null, generate
		/// returns null.
		/// </summary>
		public AXParametricObject MeshListPO;
		public AXParameter P_RandomizeSelection;
		public AXParameter P_RandomSeed;
		
		/// <summary>
		/// Cap on the running placement counter; empty slots count toward it unless ignoreEmpty is
		/// set.
		/// </summary>
		public int MaxNodes;
		/// <summary>
		/// Number of passes over the whole mesh list; the poll keeps it at 1 or more.
		/// </summary>
		public int repeatCount;
		public float StepX;
		public float StepY;
		public float StepZ;
		public float StepRotX;
		public float StepRotY;
		public float StepRotZ;
		public float StepScaleX;
		public float StepScaleY;
		public float StepScaleZ;
		/// <summary>
		/// Base circle radius; the poll clamps it and RadiusStep to 0 or more.
		/// </summary>
		public float Radius;
		public float RadiusStep;
		/// <summary>
		/// StartAngle and StepAngle are in degrees and feed both the circular position and the
		/// optional Y rotation.
		/// </summary>
		public float StartAngle;
		public float StepAngle;
		public bool ignoreEmpty;
		public bool relativePositions;
		public bool relativeRotations;
		public bool relativeScales;
		public bool radialRotateMesh;
		public bool randomizeSelection;
		public int randomSeed;
		public MeshRepeater():base () {}


		public override void initGUIColor() {
			this.GUIColor=new Color32(137, 194, 137, 255);
			this.GUIColorPro=new Color32(137, 225, 137, 255);
			this.ThumbnailColor=new Color(0f, 0.31f, 0.376f);
		}
		
		/// <summary>
		/// Inputs are added before the base init and the output and controls after it; the names
		/// here must match the getParameter lookups exactly, or the handles stay null and the poll
		/// falls back to defaults.
		/// </summary>
		public override void init_parametricObject () {
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh List"));
			
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Input, "Override Material"));
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Translation"));
			
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Rotation"));
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Scale"));
			base.init_parametricObject();
			this.parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
			this.parametricObject.addParameter(AXParameter.DataType.Int, "Random Seed",false);
			this.parametricObject.addParameter(AXParameter.DataType.Bool, "Random Selection",false);
			this.parametricObject.addParameter(AXParameter.DataType.Int, "Max Nodes",100);
			this.parametricObject.addParameter(AXParameter.DataType.Int, "Repeat",1);
			this.parametricObject.addParameter(AXParameter.DataType.Bool, "Relative Position",false);
			this.parametricObject.addParameter(AXParameter.DataType.Bool, "Relative Rotations",false);
			this.parametricObject.addParameter(AXParameter.DataType.Bool, "Relative Scales",false);
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step X",5f);
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Y",0f);
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Z",0f);
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Rot X");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Rot Y");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Rot Z");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Scale X");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Scale Y");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Scale Z");
			this.parametricObject.addParameter(AXParameter.DataType.Bool, "Use Jitter",false);
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Radius");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Radius Step");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Start Angle");
			this.parametricObject.addParameter(AXParameter.DataType.Float, "Step Angle");
			this.parametricObject.addParameter(AXParameter.DataType.Bool,"Ignore Empty Entries",false);
			this.parametricObject.addParameter(AXParameter.DataType.Bool,"Radial Rot Mesh",true);
		}
		
		/// <summary>
		/// Every lookup is by display name, so renaming a parameter in init_parametricObject
		/// requires the same change here.
		/// </summary>
		public override void pollInputParmetersAndSetUpLocalReferences() {
			base.pollInputParmetersAndSetUpLocalReferences();
			this.P_Output=this.parametricObject.getParameter("Output Mesh");
			this.P_MaxNodes=this.parametricObject.getParameter("Max Nodes");
			this.P_RepeatCount=this.parametricObject.getParameter("Repeat");
			this.P_RelativePositions=this.parametricObject.getParameter("Relative Position");
			this.P_RelativeRotations=this.parametricObject.getParameter("Relative Rotations");
			this.P_RelativeScales=this.parametricObject.getParameter("Relative Scales");
			this.P_StepX=this.parametricObject.getParameter("Step X");
			this.P_StepY=this.parametricObject.getParameter("Step Y");
			this.P_StepZ=this.parametricObject.getParameter("Step Z");
			this.P_StepRotX=this.parametricObject.getParameter("Step Rot X");
			this.P_StepRotY=this.parametricObject.getParameter("Step Rot Y");
			this.P_StepRotZ=this.parametricObject.getParameter("Step Rot Z");
			this.P_StepScaleX=this.parametricObject.getParameter("Step Scale X");
			this.P_StepScaleY=this.parametricObject.getParameter("Step Scale Y");
			this.P_StepScaleZ=this.parametricObject.getParameter("Step Scale Z");
			this.P_Radius=this.parametricObject.getParameter("Radius");
			this.P_RadiusStep=this.parametricObject.getParameter("Radius Step");
			this.P_StartAngle=this.parametricObject.getParameter("Start Angle");
			this.P_StepAngle=this.parametricObject.getParameter("Step Angle");
			this.P_IgnoreEmpty=this.parametricObject.getParameter("Ignore Empty Entries");
			this.P_JitterTool=this.parametricObject.getParameter("Jitter Translation");
			this.P_JitterTool=this.parametricObject.getParameter("Jitter Translation");
			this.P_RadialRotateMesh=this.parametricObject.getParameter("Radial Rot Mesh");
			this.P_MeshList=this.parametricObject.getParameter("Mesh List");
			this.P_MaterialTool=this.parametricObject.getParameter("Override Material");
			this.P_RandomizeSelection=this.parametricObject.getParameter("Random Selection");
			this.P_RandomSeed=this.parametricObject.getParameter("Random Seed");
						
			// A linked Override Material makes this node adopt the linked node's axMat and axTex;
			// a link with no object, or no link, clears both. If the parameter itself is missing,
			// they are left as they are.
			if (this.P_MaterialTool != null) {
				if (this.P_MaterialTool.DependsOn != null) {
					if (this.P_MaterialTool.DependsOn.parametricObject != null) {
							this.parametricObject.axMat = this.P_MaterialTool.DependsOn.parametricObject.axMat;
							this.parametricObject.axTex = this.P_MaterialTool.DependsOn.parametricObject.axTex;
					} else {this.parametricObject.axMat=null;this.parametricObject.axTex=null;}
				} else {this.parametricObject.axMat=null;this.parametricObject.axTex=null;}
			}
			
			// A linked provider that is not an IMeshListProvider leaves MeshListPO at its previous
			// value; only a missing or unlinked Mesh List clears it.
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
			// Each missing parameter falls back to a fixed value; StepX falls back to 1, although
			// init registers it with 5.
			if (this.P_MaxNodes == null) this.MaxNodes = 100;
			else this.MaxNodes = this.P_MaxNodes.IntVal;
			if (this.P_StepX == null) this.StepX = 1;
			else this.StepX = this.P_StepX.FloatVal;
			if (this.P_StepY == null) this.StepY = 0;
			else this.StepY = this.P_StepY.FloatVal;
			if (this.P_StepZ == null) this.StepZ = 0;
			else this.StepZ = this.P_StepZ.FloatVal;
			if (this.P_StepRotX == null) this.StepRotX = 0;
			else this.StepRotX = this.P_StepRotX.FloatVal;
			if (this.P_StepRotY == null) this.StepRotY = 0;
			else this.StepRotY = this.P_StepRotY.FloatVal;
			if (this.P_StepRotZ == null) this.StepRotZ = 0;
			else this.StepRotZ = this.P_StepRotZ.FloatVal;
			if (this.P_StepScaleX == null) this.StepScaleX = 0;
			else this.StepScaleX = this.P_StepScaleX.FloatVal;
			if (this.P_StepScaleY == null) this.StepScaleY = 0;
			else this.StepScaleY = this.P_StepScaleY.FloatVal;
			if (this.P_StepScaleZ == null) this.StepScaleZ = 0;
			else this.StepScaleZ = this.P_StepScaleZ.FloatVal;
			if (this.P_Radius == null) this.Radius = 0f;
			else this.Radius = Mathf.Max(0, this.P_Radius.FloatVal);
			if (this.P_RadiusStep == null) this.RadiusStep = 0f;
			else this.RadiusStep = Mathf.Max(0, this.P_RadiusStep.FloatVal);
			if (this.P_StartAngle == null) this.StartAngle = 0f;
			else this.StartAngle = this.P_StartAngle.FloatVal;
			if (this.P_StepAngle == null) this.StepAngle = 0;
			else this.StepAngle = this.P_StepAngle.FloatVal;
			if (this.P_RepeatCount == null) this.repeatCount = 1;
			else this.repeatCount = Mathf.Max(1,this.P_RepeatCount.IntVal);
			if (this.P_IgnoreEmpty == null) this.ignoreEmpty = false;
			else this.ignoreEmpty = (this.P_IgnoreEmpty.boolval);
			if (this.P_RelativePositions == null) this.relativePositions = false;
			else this.relativePositions = (this.P_RelativePositions.boolval);
			if (this.P_RelativeRotations == null) this.relativeRotations = false;
			else this.relativeRotations = (this.P_RelativeRotations.boolval);
			if (this.P_RelativeScales == null) this.relativeScales = false;
			else this.relativeScales = (this.P_RelativeScales.boolval);
			if (this.P_RadialRotateMesh == null) this.radialRotateMesh = true;
			else this.radialRotateMesh = (this.P_RadialRotateMesh.boolval);
			if (this.P_RandomizeSelection == null) this.randomizeSelection = false;
			else this.randomizeSelection = (this.P_RandomizeSelection.boolval);
			if (this.P_RandomSeed == null) this.randomSeed = 1;
			else this.randomSeed = this.P_RandomSeed.intval;
			
			// MeshListPO is refreshed here too, so a rewired provider is picked up even when only
			// values are polled.
			if ((this.P_MeshList != null)&&(this.P_MeshList.DependsOn != null)) {
				if (this.P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider) {
					IMeshListProvider meshListInput = this.P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;
					this.MeshListPO=meshListInput.getPreferredMeshListOutput();
				} else {
				}
			}
		}
		//Jitter
		private Vector3 getJitterTranslation(int x, int y) {
			// With no translation jitter tool, copies get no translation offset.
			if (jitterTranslationTool != null) {
				float xMax,yMax,zMax;
				float perlinScale = jitterTranslationTool.perlinScale;
				xMax = jitterTranslationTool.x+0.1f;
				yMax = jitterTranslationTool.y+0.1f;
				zMax = jitterTranslationTool.z+0.1f;
				// Perlin noise, roughly in [0,1], is mapped to about [-1,1]. One sample scales all
				// three axes, so the offset lies along (x+0.1, y+0.1, z+0.1). Example: x=2, y=z=0,
				// noise 0.75 gives rand 0.5 and an offset of (1.05, 0.05, 0.05).
				float rand = (Mathf.PerlinNoise(x*perlinScale,y*perlinScale)-0.5f)*2;
				return new Vector3(rand*xMax,rand*yMax,rand*zMax);
			} else {
				return Vector3.zero;
			}
		}
		
		private Vector3 getJitterRotation(int x, int y) {
			// Same noise mapping as translation jitter, producing Euler-degree offsets that
			// generate adds to each axis.
			if (jitterRotationTool != null) {
				float xMax,yMax,zMax;
				float perlinScale = jitterRotationTool.perlinScale;
				xMax = jitterRotationTool.x+0.1f;
				yMax = jitterRotationTool.y+0.1f;
				zMax = jitterRotationTool.z+0.1f;
				float rand = (Mathf.PerlinNoise(x*perlinScale,y*perlinScale)-0.5f)*2;
				return new Vector3(rand*xMax,rand*yMax,rand*zMax);
			} else {
				return Vector3.zero;
			}
		}
		
		private Vector3 getJitterScale(int x, int y) {
			// Same noise mapping; generate adds the result to the scale, so jitter can shrink a
			// copy as well as enlarge it.
			if (jitterScaleTool != null) {
				float xMax,yMax,zMax;
				float perlinScale = jitterScaleTool.perlinScale;
				xMax = jitterScaleTool.x+0.1f;
				yMax = jitterScaleTool.y+0.1f;
				zMax = jitterScaleTool.z+0.1f;
				float rand = (Mathf.PerlinNoise(x*perlinScale,y*perlinScale)-0.5f)*2;
				return new Vector3(rand*xMax,rand*yMax,rand*zMax);
			} else {
				return Vector3.zero;
			}
		}
		public Vector3 getRadialPosition(int step) {
			Vector2 twoDvec;
			// Radius grows by RadiusStep and the angle by StepAngle per step. The 2D result maps
			// to the XZ plane. Example: Radius 10, StepAngle 90, step 1 gives about (0, 0, 10).
			twoDvec = getPointOnCircleDegrees(Vector3.zero, Radius+RadiusStep*step, StartAngle + StepAngle*step); //input parameters: radius, startAngle, stepAngle
			return new Vector3(twoDvec.x,0,twoDvec.y);
		}
		public float getRadialYRotation(int step) {
			// The angle is negated because a Unity Y rotation of -θ turns local +X to (cos θ, 0,
			// sin θ), so each copy's +X points away from the circle's center.
			if (radialRotateMesh) 
				return -(StartAngle + StepAngle*step);
			else {
				return 0;
			}
		}
		private Vector2 getPointOnCircleDegrees(Vector2 center, float radius, float angle)  
		{  
			// Converts degrees to radians before Cos and Sin.
			float x = center.x + radius * Mathf.Cos(angle * (Mathf.PI)/180);  
			float y = center.y + radius * Mathf.Sin(angle * (Mathf.PI)/180);  
			return new Vector2(x, y);  
		}  
		public override void connectionMadeWith(AXParameter to_p,AXParameter from_p) {}
		
		public override GameObject generate(bool makeGameObjects,AXParametricObject initiator_po,bool isReplica) {
			// Returns null without output when there is no object, no resolved list object, a
			// non-provider generator, or an empty list.
			if (parametricObject==null) {
				return null;}
			
			if (this.MeshListPO==null) {
				return null;
			}
			
			GameObject go=null;
			
			if (!(this.MeshListPO.generator is IMeshListProvider)) {
				return null;
			}
			//get parameters that make up the list of input meshes
			IMeshListProvider ipl=this.MeshListPO.generator as IMeshListProvider;
			List<AXParameter> meshList=ipl.mlpGetAllMeshInputs();
			
			if (meshList.Count<1) return null;
			
			List <AXMesh> resultMeshes=new List<AXMesh>();
			
			this.preGenerate();
			
			//Perform copy task
			int counter=0;
			// A parent is made up front only for separate GameObjects; in combined mode it is
			// built from the meshes at the end.
			GameObject parent = null;
			
			if (makeGameObjects == true) {
				if (!parametricObject.combineMeshes) {
					parent = ArchimatixUtils.createAXGameObject(parametricObject.Name,parametricObject,String.Empty);
				}
			}
			
			// The counter runs across all passes, so placement keeps advancing. Example: 3 filled
			// slots, Repeat 2 and StepX 5 give x = 0, 5, 10, 15, 20, 25.
			for (int z=1;z<=this.repeatCount;z++) {
				for (int m=0;m<meshList.Count;m++) {
					// This break leaves only the slot loop; the check after the loop ends the
					// passes.
					if (counter>=this.MaxNodes) {//short circuit exit if MaxNodes Count reached
						break;
					}
					int map_m;
					if (randomizeSelection) {
						// A fresh generator seeded with randomSeed+z*m makes each pick repeatable.
						// For m=0 the seed is randomSeed in every pass, so the first slot draws
						// the same index each pass.
						System.Random rnd = new System.Random(randomSeed+z*m);
						map_m = rnd.Next(0,meshList.Count);
					}
					else { map_m = m;}
					// The address uses the pass and the unmapped slot number, identifying the
					// placement even when random selection remaps the slot.
					string consumerAddress="node_"+z.ToString()+"_"+m.ToString();
					
					//get matching input parameter to slot order value
					AXParameter slot_param=ipl.getListMeshInputParameter(map_m,false);
						// An unlinked slot still uses up a placement, leaving a gap, unless
						// ignoreEmpty is set. Otherwise the upstream output parameter that holds
						// the meshes replaces the slot parameter.
						if ((slot_param==null)||(slot_param.DependsOn==null)) {
							if (!this.ignoreEmpty) {
								counter++;
							}
							continue;
						} else {
							slot_param=slot_param.DependsOn;
						}
					
					// All jitter and radial values are keyed by counter, so the same placement
					// gets the same offsets on every regeneration; scale jitter takes its two
					// arguments in the other order.
					Vector3 translationJitter=this.getJitterTranslation(counter,z);
					Vector3 rotationJitter=this.getJitterRotation(counter,z);
					Vector3 scaleJitter=this.getJitterScale(z,counter);
					Vector3 radialPostion=this.getRadialPosition(counter);
					float radialRotationY = this.getRadialYRotation(counter);
					
					//INSTANTIATE
					if ((slot_param.meshes!=null)&&(slot_param.meshes.Count>0)) {
						// In separate-GameObject mode the upstream generator builds a source
						// object here, which is cloned below and then destroyed.
						AXParametricObject param_acg=slot_param.parametricObject;
							
						if (param_acg != null && makeGameObjects == true) {
							if (!parametricObject.combineMeshes) {
								go = param_acg.generator.generate(true, initiator_po, isReplica);
							}
						}
						
						Vector3 pos, pos_final, scale, scale_final;
						Quaternion rot;
						
						for (int i=0;i<slot_param.meshes.Count;i++) {
							//clone of parameter list mesh
							AXMesh resultMesh=slot_param.meshes[i].Clone();
							
							//POSITION
								if (this.relativePositions) {
									//get mesh position vector
									pos=AXUtilities.GetPosition(resultMesh.transMatrix);
									
									// Example: StepX 5, counter 2, no jitter or radius, and a mesh
									// already at (0,1,0) gives (10,1,0); without Relative Position
									// the mesh's own offset is dropped.
									pos_final=new Vector3(this.StepX*counter, this.StepY*counter, this.StepZ*counter)+translationJitter+pos+radialPostion;
								} else {
									pos_final=new Vector3(this.StepX*counter, this.StepY*counter, this.StepZ*counter)+translationJitter+radialPostion;
								}
								
							//ROTATION
								if (this.relativeRotations) {
									//get parameter rotation quaternion
									Quaternion paramQuat=AXUtilities.QuaternionFromMatrix(slot_param.Parent.localMatrix);
									// The upstream parent's rotation is applied first, then the
									// per-step, jitter and radial Euler angles.
									rot=paramQuat * Quaternion.Euler(StepRotX*counter+rotationJitter.x, StepRotY*counter+rotationJitter.y + radialRotationY, StepRotZ*counter+rotationJitter.z);
								} else {
									rot=Quaternion.Euler(StepRotX*counter+rotationJitter.x, StepRotY*counter+rotationJitter.y + radialRotationY, StepRotZ*counter+rotationJitter.z);
								}
							
							//SCALE
								if (this.relativeScales) {
									//get parameter that has an existing scale value from translation only
									scale=AXUtilities.GetScale(slot_param.Parent.localMatrix);
									
									// Scale is additive: base 1, or the parent's scale, plus
									// jitter plus step. Example: StepScaleX 0.5 at counter 2 gives
									// an X scale of 2.
									scale_final=scale+scaleJitter+new Vector3(this.StepScaleX*counter, this.StepScaleY*counter, this.StepScaleZ*counter);
								} else {
									scale_final=Vector3.one+scaleJitter+new Vector3(this.StepScaleX*counter, this.StepScaleY*counter, this.StepScaleZ*counter);
								}
							
							// The clone's transMatrix is replaced outright, so only the relative
							// options carry the original transform into the result.
							resultMesh.transMatrix=Matrix4x4.TRS(pos_final,rot,scale_final);
								
							resultMeshes.Add(resultMesh);
							
						}
						//transform gameobject if there is one
						if (go != null && makeGameObjects == true && !parametricObject.combineMeshes) {
							// The instantiated object is placed relative to the source object's
							// world position and rotation, whatever the Relative Rotations
							// setting.
							pos_final=new Vector3(this.StepX*counter, this.StepY*counter, this.StepZ*counter)+translationJitter+go.transform.position+radialPostion;
							rot=go.transform.rotation*Quaternion.Euler(StepRotX*counter+rotationJitter.x, StepRotY*counter+rotationJitter.y + radialRotationY, StepRotZ*counter+rotationJitter.z);
							
							if (this.relativeScales) {
								//get parameter that has an existing scale value from translation only
								scale=AXUtilities.GetScale(slot_param.Parent.localMatrix);
								
								scale_final=scale+scaleJitter+new Vector3(this.StepScaleX*counter, this.StepScaleY*counter, this.StepScaleZ*counter);
							} else {
								scale_final=Vector3.one+scaleJitter+new Vector3(this.StepScaleX*counter, this.StepScaleY*counter, this.StepScaleZ*counter);
							}
							Matrix4x4 worldMatrix=Matrix4x4.TRS(pos_final,rot,scale_final);
							
							//instantiate a new game object from the source go and place it in the parent object
							GameObject temp_go=(GameObject)UnityEngine.Object.Instantiate(go, AXUtilities.GetPosition(worldMatrix),AXUtilities.QuaternionFromMatrix(worldMatrix));
							
							// The transform is set again after Instantiate because Instantiate
							// takes no scale.
							temp_go.transform.position=pos_final;
							temp_go.transform.rotation=rot;
							temp_go.transform.localScale=scale_final;
							
							//adjust 'consumerAddress' so it is tied to the shape that triggered the generation of this curve
							AXGameObject temp_acg=temp_go.GetComponent<AXGameObject>();
							// The address is stored on the clone and appended to its name so each
							// copy can be told apart.
							if (temp_acg!=null) temp_acg.consumerAddress=consumerAddress;
							temp_go.name=temp_go.name+"_"+consumerAddress;
							// parent exists here because it is created under the same
							// makeGameObjects and not-combined conditions as this branch.
							temp_go.transform.parent=parent.transform;
							
						}
						// The source object is destroyed once cloned and go is cleared, so the
						// next slot does not clone a stale object.
						UnityEngine.Object.DestroyImmediate(go);
						go=null; //now that the object was destroyed we do not want to use a reference to it
					}
					else {
						// An upstream output with no meshes is treated like an empty slot.
						if (!this.ignoreEmpty) {
							counter++;
						}
						continue;
					}
					// One placement per slot, however many meshes that slot holds; they all share
					// the same transform.
					counter++;
				}
				if (counter>=this.MaxNodes) break;
			}
			
			// Every clone goes to the output parameter and sets the node's bounds, even when no
			// GameObjects are made.
			this.parametricObject.finishMultiAXMeshAndOutput(resultMeshes,isReplica);
			this.setBoundaryFromAXMeshes(resultMeshes);
			if (makeGameObjects) {
				if (parametricObject.combineMeshes) {
					parent = parametricObject.makeGameObjectsFromAXMeshes(resultMeshes,true,true);
				}
				// In separate mode this is the parent made before the loop; in combined mode it is
				// the object built from all clones.
				return parent;
			} else return null;//return if making gameObjects aren't enabled
		}
	}
}
