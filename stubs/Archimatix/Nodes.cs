// Stand-in for Archimatix's node host: the parametric objects, parameters and generator base that the
// project's nodes build on. The host creates a node's parametric object, links inputs to outputs, polls
// the node and calls generate; here the caller does that part.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AX
{
    public interface ICustomNode { }

    public class AXParameter
    {
        public enum DataType { Bool, Int, Float, Mesh, MaterialTool, JitterTool }
        public enum ParameterType { Input, Output }

        public DataType Type;
        public ParameterType PType;
        public string Name;
        public AXParameter DependsOn;
        public List<AXMesh> meshes;
        public AXParametricObject parametricObject;
        public bool boolval;
        public int intval;
        public float FloatVal;

        public AXParameter(DataType type, ParameterType ptype, string name) { Type = type; PType = ptype; Name = name; }

        public AXParametricObject Parent { get { return parametricObject; } }
        public int IntVal { get { return intval; } }
    }

    public class AXParametricObject
    {
        public string Name;
        public Generators.Generator3D generator;
        public List<AXParameter> parameters = new List<AXParameter>();
        public AXMaterial axMat;
        public object axTex;
        public bool isActive = true;
        public bool combineMeshes;
        public Matrix4x4 localMatrix = Matrix4x4.identity;

        /// <summary>The host's part: makes the node's parametric object and lets the node add its parameters.</summary>
        public AXParametricObject(string name, Generators.Generator3D generator)
        {
            Name = name;
            this.generator = generator;
            if (generator != null)
            {
                generator.parametricObject = this;
                generator.initGUIColor();
                generator.init_parametricObject();
            }
        }

        public AXParameter addParameter(AXParameter parameter)
        {
            parameter.parametricObject = this;
            parameters.Add(parameter);
            return parameter;
        }

        public AXParameter addParameter(AXParameter.DataType type, string name, object value = null)
        {
            AXParameter parameter = addParameter(new AXParameter(type, AXParameter.ParameterType.Input, name));
            if (value is bool b) parameter.boolval = b;
            if (value is int i) parameter.intval = i;
            if (value is float f) parameter.FloatVal = f;
            return parameter;
        }

        public AXParameter getParameter(string name) { return parameters.FirstOrDefault(p => p.Name == name); }

        public bool hasInputMeshReady(string name)
        {
            AXParameter input = getParameter(name);
            return input != null && input.DependsOn != null && input.DependsOn.meshes != null;
        }

        public List<AXParameter> getAllInputMeshParameters()
        {
            return parameters.Where(p => p.Type == AXParameter.DataType.Mesh && p.PType == AXParameter.ParameterType.Input).ToList();
        }

        public void finishMultiAXMeshAndOutput(List<AXMesh> meshes, bool isReplica) { generator.P_Output.meshes = meshes; }

        /// <summary>A game object with a child per mesh, placed by the mesh's matrix.</summary>
        public GameObject makeGameObjectsFromAXMeshes(List<AXMesh> meshes, bool doCombine, bool isReplica)
        {
            GameObject parent = ArchimatixUtils.createAXGameObject(Name, this, string.Empty);
            foreach (AXMesh mesh in meshes)
            {
                GameObject child = new GameObject(mesh.mesh.name);
                child.AddComponent<MeshRenderer>().sharedMaterial = mesh.mat;
                child.transform.localPosition = AXUtilities.GetPosition(mesh.transMatrix);
                child.transform.localRotation = AXUtilities.QuaternionFromMatrix(mesh.transMatrix);
                child.transform.localScale = AXUtilities.GetScale(mesh.transMatrix);
                child.transform.SetParent(parent.transform, false);
            }
            return parent;
        }
    }

    public class AXMesh
    {
        public Mesh mesh;
        public Material mat;
        public Matrix4x4 transMatrix = Matrix4x4.identity;

        public AXMesh Clone() { return (AXMesh)MemberwiseClone(); }
    }

    public class AXMaterial
    {
        public Material mat;
    }

    public class AXGameObject : MonoBehaviour
    {
        public string consumerAddress;
    }

    public static class ArchimatixUtils
    {
        public static GameObject createAXGameObject(string name, AXParametricObject po, string consumerAddress)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<AXGameObject>().consumerAddress = consumerAddress;
            return go;
        }
    }

    public static class AXUtilities
    {
        public static Vector3 GetPosition(Matrix4x4 m) { return new Vector3(m[0, 3], m[1, 3], m[2, 3]); }

        public static Vector3 GetScale(Matrix4x4 m)
        {
            return new Vector3(Column(m, 0).magnitude, Column(m, 1).magnitude, Column(m, 2).magnitude);
        }

        public static Quaternion QuaternionFromMatrix(Matrix4x4 m) { return Quaternion.LookRotation(Column(m, 2), Column(m, 1)); }

        static Vector3 Column(Matrix4x4 m, int i) { return new Vector3(m[0, i], m[1, i], m[2, i]); }
    }
}

namespace AX.Generators
{
    public class Generator3D
    {
        public AXParametricObject parametricObject;
        public AXParameter P_Output;
        public AXParameter P_MaterialTool;
        public Color32 GUIColor;
        public Color32 GUIColorPro;
        public Color ThumbnailColor;
        public JitterTool jitterTranslationTool;
        public JitterTool jitterRotationTool;
        public JitterTool jitterScaleTool;

        public virtual void initGUIColor() { }
        public virtual void init_parametricObject() { }

        /// <summary>Takes the jitter tools whose outputs feed the three jitter inputs.</summary>
        public virtual void pollInputParmetersAndSetUpLocalReferences()
        {
            jitterTranslationTool = Jitter("Jitter Translation");
            jitterRotationTool = Jitter("Jitter Rotation");
            jitterScaleTool = Jitter("Jitter Scale");
        }

        JitterTool Jitter(string name)
        {
            AXParameter input = parametricObject.getParameter(name);
            return input?.DependsOn?.parametricObject?.generator as JitterTool;
        }

        public virtual void pollControlValuesFromParmeters() { }
        public virtual void connectionMadeWith(AXParameter to_p, AXParameter from_p) { }
        public virtual GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica) { return null; }
        public void preGenerate() { }
        public void setBoundaryFromAXMeshes(List<AXMesh> meshes) { }
    }

    public class JitterTool : Generator3D
    {
        public float perlinScale = 1;
        public float x, y, z;
    }
}
