// The start: does the hosts' part for one scene at a time. Each scene is built in code, as a scene
// file would hold it, runs frames through the engine stand-in, and prints what the scripts computed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        ["eclipse"] = () => Scenes.Eclipse(),
        ["screen-size"] = () => Scenes.ScreenSize(),
        ["solar-cameras"] = () => Scenes.SolarCameras(),
        ["copy-camera"] = () => Scenes.CopyCamera(),
        ["thickness"] = () => Scenes.Thickness(),
    };

    public static int Main(string[] args)
    {
        if (args.Length != 1 || !scenes.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <scene>\nscenes: " + string.Join(", ", scenes.Keys));
            return 1;
        }
        scenes[args[0]]();
        return 0;
    }
}

/// <summary>The scenes, built as a scene file would hold them; the tests run them too.</summary>
public static class Scenes
{
    public const float Frame = 1 / 60f;

    public static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        T component = new GameObject(name).AddComponent<T>();
        component.transform.parent = parent;
        return component;
    }

    public static void Run(int frames, float deltaTime = Frame)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step(deltaTime);
    }

    /// <summary>A camera with EclipseCam at the origin keeps staring at its planet.</summary>
    public static EclipseCam Eclipse()
    {
        Engine.Reset();
        EclipseCam eclipse = Add<EclipseCam>("Eclipse Camera");
        Camera camera = eclipse.gameObject.AddComponent<Camera>();
        eclipse.target = Add<OrbitingBody>("Planet");
        eclipse.target.transform.position = new Vector3(3, 4, 0);
        Run(1);
        Console.WriteLine($"target {eclipse.target.transform.position}: forward {eclipse.transform.forward}, farClipPlane {camera.farClipPlane}");
        eclipse.target.transform.position = new Vector3(0, -6, 8);
        Run(1);
        Console.WriteLine($"target {eclipse.target.transform.position}: forward {eclipse.transform.forward}, farClipPlane {camera.farClipPlane}");
        return eclipse;
    }

    /// <summary>A quarter-size camera texture and material, and a half-size material on an object with no camera.</summary>
    public static ScreenSpaceSizeController[] ScreenSize()
    {
        Engine.Reset();
        ScreenSpaceSizeController quarter = Add<ScreenSpaceSizeController>("Quarter");
        quarter.Size = ScreenSpaceSizeController.SizeOption.QUARTER;
        quarter.gameObject.AddComponent<Camera>().targetTexture = new RenderTexture(1920, 1080, 24);
        quarter.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        ScreenSpaceSizeController half = Add<ScreenSpaceSizeController>("Half");
        half.Size = ScreenSpaceSizeController.SizeOption.HALF;
        half.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        Run(1);
        foreach (ScreenSpaceSizeController s in new[] { quarter, half })
            Console.WriteLine($"{s.gameObject.name} on {Screen.width}x{Screen.height}: texture {(s.cam ? s.cam.targetTexture.width + "x" + s.cam.targetTexture.height : "none (no camera)")}, material _Width {s.mat.GetFloat("_Width")} _Height {s.mat.GetFloat("_Height")}");
        return new[] { quarter, half };
    }

    /// <summary>Screen-sized textures for the sky and planets cameras, rebuilt when the screen is resized.</summary>
    public static SolarSystemCameraManager SolarCameras()
    {
        Engine.Reset();
        SolarSystemCameraManager manager = Add<SolarSystemCameraManager>("Solar System");
        manager.SkyCam = Add<Camera>("SkyCam", manager.transform);
        manager.PlanetsCam = Add<Camera>("PlanetsCam", manager.transform);
        manager.CombinationMaterial = new Material();
        Run(1);
        PrintCameras(manager);
        Texture sky = manager.SkyCam.targetTexture;
        Run(1);
        Console.WriteLine($"a frame on the same screen keeps the textures: {sky == manager.SkyCam.targetTexture}");
        Screen.SetResolution(1280, 720, false);
        Run(1);
        PrintCameras(manager);
        return manager;
    }

    static void PrintCameras(SolarSystemCameraManager m)
    {
        Material mat = m.CombinationMaterial;
        Console.WriteLine($"screen {Screen.width}x{Screen.height}: sky {m.SkyCam.targetTexture.width}x{m.SkyCam.targetTexture.height}, planets {m.PlanetsCam.targetTexture.width}x{m.PlanetsCam.targetTexture.height}, "
            + $"material _Width {mat.GetFloat("_Width")} _Height {mat.GetFloat("_Height")}, _Atmosphere is sky's: {mat.GetTexture("_Atmosphere") == m.SkyCam.targetTexture}, _Planets is planets': {mat.GetTexture("_Planets") == m.PlanetsCam.targetTexture}");
    }

    /// <summary>A turned camera copies its matrices onto its planet's own material.</summary>
    public static CopyCameraCoordinates CopyCamera()
    {
        Engine.Reset();
        CopyCameraCoordinates copy = Add<CopyCameraCoordinates>("Camera");
        Camera cam = copy.gameObject.AddComponent<Camera>();
        cam.transform.position = new Vector3(1, 2, -10);
        cam.transform.rotation = Quaternion.Euler(10, 20, 0);
        copy.planet = Add<OrbitingBody>("Planet");
        copy.planet.Body = new GameObject("Body");
        copy.planet.Body.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Planet Shader" };
        Run(1);
        PrintMatrices("from the camera's transform and field of view", copy.material);
        cam.worldToCameraMatrix = Matrix4x4.identity;
        copy.ResetWorldToCamera = true;
        Run(1);
        PrintMatrices("custom worldToCameraMatrix, ResetWorldToCamera on", copy.material);
        cam.nonJitteredProjectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(2, 2, 2));
        copy.UseNonJitteredProjection = true;
        Run(1);
        PrintMatrices("non-jittered projection set, UseNonJitteredProjection on", copy.material);
        return copy;
    }

    static void PrintMatrices(string title, Material m)
    {
        Console.WriteLine($"{title}:");
        foreach (string name in new[] { "_CustomWorldToCamera", "_CustomProjection", "_CustomViewProjection" })
            Console.Write($"{name}\n{m.GetMatrix(name)}");
    }

    /// <summary>A box with outward faces, or inward faces for a room: 12 triangles on one MeshCollider.</summary>
    public static MeshCollider Box(string name, Vector3 center, Vector3 size, bool inward)
    {
        Mesh mesh = new Mesh();
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
        List<int> triangles = new List<int>();
        foreach (int[] f in new[] { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } })
        {
            Vector3 a = mesh.vertices[f[0]], normal = Vector3.Cross(mesh.vertices[f[1]] - a, mesh.vertices[f[2]] - a);
            if (Vector3.Dot(normal, a + mesh.vertices[f[2]]) > 0 == inward)
                Array.Reverse(f);
            triangles.AddRange(new[] { f[0], f[1], f[2], f[0], f[2], f[3] });
        }
        mesh.triangles = triangles.ToArray();
        MeshCollider box = Add<MeshCollider>(name);
        box.sharedMesh = mesh;
        box.transform.position = center;
        box.transform.localScale = size;
        return box;
    }

    /// <summary>A spot light bakes the thickness of a box from 4 to 6 ahead of it into a PNG.</summary>
    public static ThicknessMapRenderer Thickness()
    {
        Engine.Reset();
        ThicknessMapRenderer baker = Add<ThicknessMapRenderer>("Spot Light");
        Light light = baker.gameObject.AddComponent<Light>();
        light.range = 10;
        light.spotAngle = 30;
        baker.RenderCollider = Box("Cube", new Vector3(0, 0, 5), new Vector3(1, 1, 2), false);
        baker.Size = 16;
        baker.FilePath = "/thickness.png";
        baker.Render = true;
        string path = Application.dataPath + baker.FilePath;
        File.Delete(path);
        int frames = 0;
        while (!File.Exists(path))
        {
            Run(1);
            frames++;
        }
        Console.WriteLine($"wrote {path} after {frames} frames: {baker.Size}x{baker.Size} pixels, {new FileInfo(path).Length} bytes; Render is now {baker.Render}");
        return baker;
    }
}
