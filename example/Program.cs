// The start: does the hosts' part for one scene at a time. Each scene is built in code, as a scene
// file would hold it, runs frames through the engine stand-in, and prints what the scripts computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        ["eclipse"] = () => Scenes.Eclipse(),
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
}
