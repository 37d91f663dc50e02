// Stand-in for Unity's engine: cameras, lights, renderers, materials, textures, meshes and raycasts.
// Nothing is drawn; each keeps and computes the values that the scripts set and read.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float farClipPlane = 1000;
        public float nearClipPlane = 0.3f;
        public float fieldOfView = 60;
        public RenderTexture targetTexture;
        Matrix4x4? worldToCamera, projection, nonJitteredProjection;

        /// <summary>Camera space looks down -Z: the inverse of the transform's pose with Z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion inverse = Quaternion.Inverse(transform.rotation);
                return worldToCamera ?? Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1))
                    * Matrix4x4.TRS(inverse * -transform.position, inverse, Vector3.one);
            }
            set { worldToCamera = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                float aspect = targetTexture ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
                return projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { projection = value; }
        }

        public Matrix4x4 nonJitteredProjectionMatrix
        {
            get { return nonJitteredProjection ?? projectionMatrix; }
            set { nonJitteredProjection = value; }
        }

        public void ResetWorldToCameraMatrix() { worldToCamera = null; }
        public void ResetProjectionMatrix() { projection = nonJitteredProjection = null; }
    }

    public static class GL
    {
        /// <summary>As under OpenGL, the matrix is already the GPU's.</summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
    }

    public class Light : Component
    {
        public float range = 10;
        public float spotAngle = 30;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material instance;

        /// <summary>The renderer's own copy of sharedMaterial, made on first use.</summary>
        public Material material
        {
            // The copy keeps the source's name unchanged, whereas Unity names the instance made by
            // renderer.material with an " (Instance)" suffix.
            get { return instance ?? (sharedMaterial = instance = new Material(sharedMaterial)); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) { name = source.name; properties = new Dictionary<string, object>(source.properties); }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public Matrix4x4 GetMatrix(string name) { return Get<Matrix4x4>(name); }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        T Get<T>(string name) { return properties.TryGetValue(name, out object value) ? (T)value : default; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here; Unity uses it as the bit count of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        /// <summary>
        /// A coordinate outside the texture lands in another row or throws here, whereas Unity
        /// clamps or repeats it by the wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>PNG bytes; y counts up from the bottom row, and PNG rows run top first.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int row = 0; row < height; row++)
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, height - 1 - row);
                    float[] channels = { c.r, c.g, c.b, c.a };
                    for (int k = 0; k < 4; k++)
                        data[(row * width + x) * 4 + k] = (byte)System.Math.Round(Mathf.Clamp(channels[k], 0, 1) * 255);
                }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class Collider : Component
    {
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // The base collider never reports a hit, unlike Unity, where box, sphere and other
            // shapes answer raycasts.
            hitInfo = default;
            return false;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>The nearest triangle hit from its front, the side Cross(p1 - p0, p2 - p0) points to.</summary>
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            bool found = false;
            int[] triangles = sharedMesh.triangles;
            for (int i = 0; i < triangles.Length / 3; i++)
            {
                Vector3 p0 = transform.TransformPoint(sharedMesh.vertices[triangles[i * 3]]);
                Vector3 edge1 = transform.TransformPoint(sharedMesh.vertices[triangles[i * 3 + 1]]) - p0;
                Vector3 edge2 = transform.TransformPoint(sharedMesh.vertices[triangles[i * 3 + 2]]) - p0;
                Vector3 normal = Vector3.Cross(edge1, edge2);
                if (Vector3.Dot(ray.direction, normal) >= 0)
                    continue;
                Vector3 p = Vector3.Cross(ray.direction, edge2), offset = ray.origin - p0, q = Vector3.Cross(offset, edge1);
                float det = Vector3.Dot(edge1, p);
                float u = Vector3.Dot(offset, p) / det, v = Vector3.Dot(ray.direction, q) / det, t = Vector3.Dot(edge2, q) / det;
                if (u < 0 || v < 0 || u + v > 1 || t < 0 || t > maxDistance || (found && t >= hitInfo.distance))
                    continue;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, normal = normal.normalized, distance = t, triangleIndex = i, collider = this };
                found = true;
            }
            return found;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest hit among the mesh colliders of the active objects.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            bool found = false;
            // Only mesh colliders are tested, unlike Unity, whose Physics.Raycast checks every
            // collider type.
            foreach (MeshCollider collider in Object.FindObjectsOfType<MeshCollider>())
                if (collider.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, out _, maxDistance); }
    }
}
