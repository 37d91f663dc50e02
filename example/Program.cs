// The start: does the hosts' part for one scene at a time. Each scene is built in code, as a scene
// file would hold it, runs frames through the engine stand-in, and prints what the scripts computed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AX;
using AX.Generators;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Maps each command-line name to its scene. The lambdas drop the value the scene returns. The
    /// dictionary uses the default string comparer, so names must match exactly, including case.
    /// </summary>
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        ["eclipse"] = () => Scenes.Eclipse(),
        ["screen-size"] = () => Scenes.ScreenSize(),
        ["solar-cameras"] = () => Scenes.SolarCameras(),
        ["copy-camera"] = () => Scenes.CopyCamera(),
        ["thickness"] = () => Scenes.Thickness(),
        ["mouse-look"] = () => Scenes.MouseLook(),
        ["ypr"] = () => Scenes.Ypr(),
        ["swim"] = () => Scenes.Swim(),
        ["surrogate"] = () => Scenes.Surrogate(),
        ["triangles"] = () => Scenes.Triangles(),
        ["puzzlefish"] = () => Scenes.Puzzlefish(),
        ["puzzlefish-wall"] = () => Scenes.PuzzlefishWall(),
        ["mesh-switcher"] = () => Scenes.MeshSwitcher(),
        ["mesh-selector"] = () => Scenes.MeshSelector(),
        ["mesh-repeater"] = () => Scenes.MeshRepeater(),
    };

    public static int Main(string[] args)
    {
        // Anything other than exactly one known scene name prints the usage and exits with 1. For
        // example, no arguments, two arguments, or "Eclipse" with a capital E all take this path.
        if (args.Length != 1 || !scenes.ContainsKey(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project example -- <scene>\nscenes: " + string.Join(", ", scenes.Keys));
            return 1;
        }
        // Runs only the chosen scene. An exception thrown inside the scene passes out of Main
        // uncaught instead of turning into a return code.
        scenes[args[0]]();
        return 0;
    }
}

/// <summary>The scenes, built as a scene file would hold them; the tests run them too.</summary>
public static class Scenes
{
    /// <summary>
    /// This is the fixed step for a 60 Hz frame. Run(3600) is therefore one minute, and in
    /// Puzzlefish frame * Frame turns 30 frames into 0.50 s.
    /// </summary>
    public const float Frame = 1 / 60f;

    /// <summary>
    /// Makes a new GameObject and returns a T on it. If GetComponent already finds a T on the new
    /// object, that one is used instead of adding a second, which is how Add&lt;Transform&gt; hands
    /// back the object's own transform.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        // A null parent leaves the object at the root. Positions set later on the returned
        // component are world positions even when a parent is given.
        component.transform.parent = parent;
        return component;
    }

    /// <summary>
    /// Steps the engine once per frame, each with the same deltaTime. A frame count of zero or less
    /// steps nothing.
    /// </summary>
    public static void Run(int frames, float deltaTime = Frame)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step(deltaTime);
    }

    /// <summary>A camera with EclipseCam at the origin keeps staring at its planet.</summary>
    public static EclipseCam Eclipse()
    {
        // Every public scene starts with Engine.Reset() before it adds any object.
        Engine.Reset();
        EclipseCam eclipse = Add<EclipseCam>("Eclipse Camera");
        // The Camera goes on the same object as EclipseCam, so farClipPlane is read from the
        // camera that script sits beside. The two target positions are 5 and 10 from the origin,
        // which makes the printed clip planes easy to compare.
        Camera camera = eclipse.gameObject.AddComponent<Camera>();
        eclipse.target = Add<OrbitingBody>("Planet");
        eclipse.target.transform.position = new Vector3(3, 4, 0);
        // A frame passes after each move of the target before forward and farClipPlane are read.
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
        // Only Quarter gets a Camera, and its target texture starts at 1920x1080. Half has a
        // renderer but no camera.
        quarter.gameObject.AddComponent<Camera>().targetTexture = new RenderTexture(1920, 1080, 24);
        quarter.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        ScreenSpaceSizeController half = Add<ScreenSpaceSizeController>("Half");
        half.Size = ScreenSpaceSizeController.SizeOption.HALF;
        half.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        Run(1);
        // s.cam is tested through Unity's implicit bool conversion. Half has no camera, so it
        // prints "none (no camera)" and never touches a targetTexture.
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
        // The first frame runs before any texture is read. PrintCameras needs both targetTextures
        // to be set.
        Run(1);
        PrintCameras(manager);
        // Keeps the sky texture from the first frame. After a second frame on an unchanged screen,
        // it is compared by reference with the current one.
        Texture sky = manager.SkyCam.targetTexture;
        Run(1);
        Console.WriteLine($"a frame on the same screen keeps the textures: {sky == manager.SkyCam.targetTexture}");
        // The resolution changes to 1280x720 between frames. The following Run(1) is the first
        // frame to see the new size.
        Screen.SetResolution(1280, 720, false);
        Run(1);
        PrintCameras(manager);
        return manager;
    }

    /// <summary>
    /// Reads width and height from both cameras' target textures and checks the material's
    /// _Atmosphere and _Planets slots against them by reference.
    /// </summary>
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
        // The camera stands at (1, 2, -10) and is turned 10 degrees about X and 20 about Y. This
        // keeps its matrices away from the identity, so each later change shows in the output.
        cam.transform.position = new Vector3(1, 2, -10);
        cam.transform.rotation = Quaternion.Euler(10, 20, 0);
        copy.planet = Add<OrbitingBody>("Planet");
        copy.planet.Body = new GameObject("Body");
        copy.planet.Body.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Planet Shader" };
        Run(1);
        PrintMatrices("from the camera's transform and field of view", copy.material);
        // Changes accumulate over the three runs. The third print still has the identity
        // worldToCameraMatrix and ResetWorldToCamera on, as well as the new projection.
        cam.worldToCameraMatrix = Matrix4x4.identity;
        copy.ResetWorldToCamera = true;
        Run(1);
        PrintMatrices("custom worldToCameraMatrix, ResetWorldToCamera on", copy.material);
        // A TRS with no translation, no rotation and scale 2 is the diagonal matrix (2, 2, 2, 1),
        // which is easy to spot in the printed projection.
        cam.nonJitteredProjectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(2, 2, 2));
        copy.UseNonJitteredProjection = true;
        Run(1);
        PrintMatrices("non-jittered projection set, UseNonJitteredProjection on", copy.material);
        return copy;
    }

    /// <summary>
    /// Prints the title, then the three named matrices read from the given material, each name
    /// followed by its matrix.
    /// </summary>
    static void PrintMatrices(string title, Material m)
    {
        Console.WriteLine($"{title}:");
        foreach (string name in new[] { "_CustomWorldToCamera", "_CustomProjection", "_CustomViewProjection" })
            Console.Write($"{name}\n{m.GetMatrix(name)}");
    }

    /// <summary>A box with outward faces, or inward faces for a room: 12 triangles on one MeshCollider.</summary>
    public static MeshCollider Box(string name, Vector3 center, Vector3 size, bool inward)
    {
        // Bit 0 of i sets x, bit 1 sets y and bit 2 sets z, each to -0.5 or +0.5. For example, i =
        // 6 (binary 110) gives (-0.5, 0.5, 0.5). The result is a unit cube centred on the local
        // origin.
        Mesh mesh = new Mesh();
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
        List<int> triangles = new List<int>();
        // Lists the six faces, each as four corners in order around its edge. The pairs are z =
        // -0.5 and z = +0.5, then y = -0.5 and y = +0.5, then x = -0.5 and x = +0.5.
        foreach (int[] f in new[] { new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 } })
        {
            // The normal is the cross product of the first two edges. f[0] and f[2] are opposite
            // corners, so a + vertices[f[2]] is twice the face centre, which points away from the
            // cube's centre.
            Vector3 a = mesh.vertices[f[0]], normal = Vector3.Cross(mesh.vertices[f[1]] - a, mesh.vertices[f[2]] - a);
            // Reverses the quad in place whenever the normal's outward sense does not match what
            // is wanted. For face 0,1,3,2 the normal is (0, 0, 1) and twice the centre is (0, 0,
            // -1). Their dot product is -1, so the normal points in; an outward box reverses this
            // face and a room keeps it.
            if (Vector3.Dot(normal, a + mesh.vertices[f[2]]) > 0 == inward)
                Array.Reverse(f);
            // Splits each quad along its f[0]–f[2] diagonal into two triangles with the quad's
            // winding. Six faces give 12 triangles and 36 indices.
            triangles.AddRange(new[] { f[0], f[1], f[2], f[0], f[2], f[3] });
        }
        mesh.triangles = triangles.ToArray();
        // The mesh stays a unit cube in local space. Position and localScale size it, so size (1,
        // 1, 2) at z = 5 spans z from 4 to 6.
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
        // The range of 10 reaches past the box's far face at 6. The 30-degree spot sits on the
        // same object as the baker.
        light.range = 10;
        light.spotAngle = 30;
        baker.RenderCollider = Box("Cube", new Vector3(0, 0, 5), new Vector3(1, 1, 2), false);
        baker.Size = 16;
        baker.FilePath = "/thickness.png";
        baker.Render = true;
        // FilePath is appended to Application.dataPath by plain string concatenation, so its
        // leading slash is what separates the two.
        string path = Application.dataPath + baker.FilePath;
        // Removes any earlier output so the loop below waits for a file written in this run.
        // File.Delete raises no error for an absent file as long as its folder exists.
        File.Delete(path);
        int frames = 0;
        // This loop has no frame limit and ends only once the file exists. frames counts the steps
        // that took.
        while (!File.Exists(path))
        {
            Run(1);
            frames++;
        }
        Console.WriteLine($"wrote {path} after {frames} frames: {baker.Size}x{baker.Size} pixels, {new FileInfo(path).Length} bytes; Render is now {baker.Render}");
        return baker;
    }

    /// <summary>Mouse look on a camera alone, under a character body, and under a player machine, all fed
    /// the same mouse: a drag right and up, a rest, then a long drag up into the pitch clamp.</summary>
    public static SimpleSmoothMouseLook[] MouseLook()
    {
        Engine.Reset();
        SimpleSmoothMouseLook alone = Add<SimpleSmoothMouseLook>("Camera alone");
        // Only the camera that stands alone sets lockCursor. The cursor state printed after each
        // phase is shared by all three.
        alone.lockCursor = true;
        // The camera's parent is a bare Transform whose object is passed as characterBody.
        SimpleSmoothMouseLook withBody = Add<SimpleSmoothMouseLook>("Camera", Add<Transform>("Character body"));
        withBody.characterBody = withBody.transform.parent.gameObject;
        // The parent here carries a PlayerMachine, and the look script is given that component.
        SimpleSmoothMouseLook withPlayer = Add<SimpleSmoothMouseLook>("Camera", Add<PlayerMachine>("Player").transform);
        withPlayer.playerMachine = withPlayer.transform.parent.GetComponent<PlayerMachine>();
        SimpleSmoothMouseLook[] looks = { alone, withBody, withPlayer };
        // Each (x, y, frames) triple is one phase: a drag right and up, then no motion, then a
        // large upward Y meant to reach the pitch clamp. Both axes are set once before the phase's
        // 30 frames run.
        foreach ((float x, float y, int frames) in new[] { (0.5f, 0.25f, 30), (0f, 0f, 30), (0f, 20f, 30) })
        {
            Input.SetAxis("Mouse X", x);
            Input.SetAxis("Mouse Y", y);
            Run(frames);
            Console.WriteLine($"after {frames} frames of mouse ({x}, {y}); cursor {Cursor.lockState}:");
            // Labels each look by its parent's name where it has one. This way the two objects
            // both named "Camera" print as "Character body" and "Player", and only those two print
            // a parent yaw.
            foreach (SimpleSmoothMouseLook look in looks)
                Console.WriteLine($"  {(look.transform.parent ? look.transform.parent.gameObject.name : look.gameObject.name)}: camera local angles {look.transform.localRotation.eulerAngles}"
                    + (look.transform.parent ? $", parent yaw {look.transform.parent.rotation.eulerAngles.y:F2}" : "") + $", camera forward {look.transform.forward}, up {look.transform.up}");
        }
        return looks;
    }

    /// <summary>A yaw, pitch, roll chain: the roll transform carries all three turns.</summary>
    public static YPRController Ypr()
    {
        Engine.Reset();
        YPRController ypr = Add<YPRController>("YPR");
        // Builds the chain Yaw, then Pitch under it, then Roll under that. Roll's world rotation
        // is therefore yaw times pitch times roll.
        ypr.Yaw = Add<Transform>("Yaw", ypr.transform);
        ypr.Pitch = Add<Transform>("Pitch", ypr.Yaw);
        ypr.Roll = Add<Transform>("Roll", ypr.Pitch);
        // Quaternion.Euler takes (x, y, z), which here is pitch 30, yaw 90, roll 10. Unity applies
        // those turns as Z, then X, then Y, the same order as the parent chain. The comparison
        // assumes SetAngle takes yaw, pitch, roll.
        ypr.SetAngle(90, 30, 10);
        Console.WriteLine($"SetAngle(90, 30, 10): roll forward {ypr.Roll.forward}, up {ypr.Roll.up}; Quaternion.Euler(30, 90, 10) gives forward {Quaternion.Euler(30, 90, 10) * Vector3.forward}, up {Quaternion.Euler(30, 90, 10) * Vector3.up}");
        // The reference Euler keeps pitch 30 and roll 10 from the earlier call, so matching
        // vectors mean SetYaw changed yaw alone.
        ypr.SetYaw(45);
        Console.WriteLine($"SetYaw(45): roll forward {ypr.Roll.forward}, up {ypr.Roll.up}; Quaternion.Euler(30, 45, 10) gives forward {Quaternion.Euler(30, 45, 10) * Vector3.forward}, up {Quaternion.Euler(30, 45, 10) * Vector3.up}");
        return ypr;
    }

    /// <summary>Two swimmers in a closed 6x6x6 room: one faces a wall at 30 degrees, one faces a wall head-on.</summary>
    public static Swimming[] Swim()
    {
        Engine.Reset();
        // The inward room of size 6 at the origin spans -3 to 3 on every axis.
        Transform room = Box("Room", Vector3.zero, new Vector3(6, 6, 6), true).transform;
        Swimming angled = Add<Swimming>("Angled swimmer");
        angled.facingCam = Add<Transform>("Camera", angled.transform);
        // The rotation is set in world space. Euler(0, 30, 0) faces (0.5, 0, 0.87), meeting the z
        // = 3 wall 30 degrees off its normal. Euler(0, -90, 0) faces (-1, 0, 0), straight at the x
        // = -3 wall.
        angled.facingCam.rotation = Quaternion.Euler(0, 30, 0);
        Swimming headOn = Add<Swimming>("Head-on swimmer");
        headOn.facingCam = Add<Transform>("Camera", headOn.transform);
        headOn.facingCam.rotation = Quaternion.Euler(0, -90, 0);
        Swimming[] swimmers = { angled, headOn };
        bool left = false;
        for (int frame = 1; frame <= 120; frame++)
        {
            Run(1);
            foreach (Swimming swimmer in swimmers)
            {
                Vector3 p = swimmer.transform.position;
                // The OR gathers results over every frame and both swimmers, so one moment outside
                // makes the final answer true. Because Inside is strict, a swimmer exactly on a
                // wall counts as outside.
                left |= !Inside(room, p);
                // Prints every 20th frame, which gives six positions per swimmer over the 120
                // frames.
                if (frame % 20 == 0)
                    Console.WriteLine($"frame {frame}: {swimmer.gameObject.name} at {p}");
            }
        }
        Console.WriteLine($"a swimmer left the room: {left}");
        return swimmers;
    }

    /// <summary>Two surrogates under a level swap themselves for prefabs: one set directly, one loaded by path.</summary>
    public static Transform Surrogate()
    {
        Engine.Reset();
        Transform level = Add<Transform>("Level");
        // Moves the level off the origin so that world and local positions of the children differ.
        // The surrogate positions below are world positions.
        level.position = new Vector3(10, 0, 0);
        GameObject tree = new GameObject("Tree");
        // Both prefab objects start inactive. The rock is reachable only through Resources under
        // "Prefabs/Rock", the same string given later as byPath.path.
        tree.SetActive(false);
        GameObject rock = new GameObject("Rock");
        rock.SetActive(false);
        Resources.Add("Prefabs/Rock", rock);
        PrefabSurrogate direct = Add<PrefabSurrogate>("Tree surrogate", level);
        direct.transform.position = new Vector3(11, 0, 2);
        direct.transform.rotation = Quaternion.Euler(0, 45, 0);
        direct.prefab = tree;
        PrefabSurrogate byPath = Add<PrefabSurrogate>("Rock surrogate", level);
        byPath.transform.position = new Vector3(8, 1, -3);
        byPath.path = "Prefabs/Rock";
        Run(1);
        // The bool casts use Unity's Object conversion, which is false once an object has been
        // destroyed.
        Console.WriteLine($"surrogates left: {(bool)direct}, {(bool)byPath}");
        foreach (Transform child in Children(level))
            Console.WriteLine($"under {level.gameObject.name}: {child.gameObject.name}, active {child.gameObject.activeSelf}, position {child.position}, rotation {child.rotation.eulerAngles}");
        return level;
    }

    /// <summary>
    /// Shared by Triangles as the room's position, the finder's start and the point distances are
    /// measured from.
    /// </summary>
    public static readonly Vector3 RoomCentre = new Vector3(20, 5, -10);

    /// <summary>A finder scans a turned 8x8x8 room's triangles, spawns a tank of 20 boids, and they wander
    /// inside for a minute.</summary>
    public static TriangleTank Triangles()
    {
        Engine.Reset();
        // Fixes the seed of UnityEngine.Random for this scene.
        UnityEngine.Random.InitState(7);
        MeshCollider room = Box("Room", RoomCentre, new Vector3(8, 8, 8), true);
        // Turns the room 30 degrees about Y. Inside works in the room's local space, so the turn
        // is taken into account there.
        room.transform.rotation = Quaternion.Euler(0, 30, 0);
        TriangleTank tankPrefab = Add<TriangleTank>("Tank");
        tankPrefab.gameObject.SetActive(false);
        tankPrefab.BoidPrefab = Add<ModernBoid>("Boid");
        tankPrefab.BoidPrefab.RandomWalkPowerRads = 0.2f;
        tankPrefab.BoidPrefab.gameObject.SetActive(false);
        TriangleFinder finder = Add<TriangleFinder>("Finder");
        finder.transform.position = RoomCentre;
        finder.TankPrefab = tankPrefab;
        int frames = 0;
        // Steps one frame at a time, with no frame limit, while the finder reports Scanning.
        while (finder.Scanning)
        {
            Run(1);
            frames++;
        }
        // Single() throws unless the lookup yields exactly one TriangleTank. The scene relies on
        // the inactive prefab not being returned alongside the spawned tank.
        TriangleTank tank = UnityEngine.Object.FindObjectsOfType<TriangleTank>().Single();
        Console.WriteLine($"found {tank.Triangles.Count} triangles; the scan stopped at frame {frames}");
        foreach (Triangle t in tank.Triangles)
            Console.WriteLine($"  {t.p0} {t.p1} {t.p2} normal {t.Normal}, facing the centre: {Vector3.Dot(t.Normal, RoomCentre - t.p0) > 0}");
        Run(1);
        Console.WriteLine($"tank at {tank.transform.position} with {tank.Boids.Count} boids");
        Run(3600);
        // Counts boids through Inside against the room's transform. With scale 8, the local
        // half-extent of 0.5 is 4 world units on each turned axis.
        int inside = tank.Boids.Count(b => Inside(room.transform, b.transform.position));
        Console.WriteLine($"after a minute: {inside} of {tank.Boids.Count} boids inside the room, farthest {tank.Boids.Max(b => Vector3.Distance(b.transform.position, RoomCentre)):F2} from the centre, "
            + $"mean {tank.Boids.Average(b => Vector3.Distance(b.transform.position, RoomCentre)):F2}");
        return tank;
    }

    /// <summary>
    /// Scans every Transform the lookup returns and keeps those whose parent is exactly this one,
    /// so grandchildren are left out.
    /// </summary>
    public static Transform[] Children(Transform parent)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == parent).ToArray();
    }

    public static bool Inside(Transform box, Vector3 point)
    {
        Vector3 p = box.InverseTransformPoint(point);
        // Takes the largest absolute local coordinate and compares it with the unit box's
        // half-size of 0.5. In the 6-wide room at the origin, world (2.9, 0, 0) maps to 0.483 and
        // is inside, while (3, 0, 0) maps to 0.5 and is not.
        return Mathf.Max(Mathf.Max(Math.Abs(p.x), Math.Abs(p.y)), Math.Abs(p.z)) < 0.5f;
    }

    /// <summary>An inactive fish prefab: motion, breeding and genome.</summary>
    public static PuzzlefishMotion FishPrefab()
    {
        // Puts motion, breeding and a Genome on one object, then sets it inactive. Genes later
        // reads that Genome from each fish.
        PuzzlefishMotion fish = Add<PuzzlefishMotion>("Fish");
        fish.MaxVelocity = 2;
        fish.gameObject.AddComponent<PuzzlefishBreeding>();
        fish.gameObject.AddComponent<Genome>();
        fish.gameObject.SetActive(false);
        return fish;
    }

    /// <summary>
    /// Each call makes its own fish prefab. The fixed SpawnRadius 3 and ContainmentRamp 2 add up to
    /// the 5 printed next to the farthest distance in Puzzlefish.
    /// </summary>
    public static PuzzlefishSimulation Swarm(string name, int startingFish, int maxFish, float spawnTime)
    {
        PuzzlefishSimulation swarm = Add<PuzzlefishSimulation>(name);
        swarm.BoidPrefab = FishPrefab();
        swarm.StartingFish = startingFish;
        swarm.MaxFish = maxFish;
        swarm.SpawnTime = spawnTime;
        swarm.SpawnRadius = 3;
        swarm.ContainmentRamp = 2;
        swarm.ContainmentStrength = 4;
        return swarm;
    }

    /// <summary>
    /// Assigns the allele arrays directly on a Genome of its own object.
    /// </summary>
    static Genome Parent(string name, float[] a, float[] b)
    {
        Genome parent = Add<Genome>(name);
        parent.AllelesA = a;
        parent.AllelesB = b;
        return parent;
    }

    static string Genes(PuzzlefishMotion fish)
    {
        Genome genome = fish.GetComponent<Genome>();
        return $"[{string.Join(", ", genome.AllelesA)}] [{string.Join(", ", genome.AllelesB)}]";
    }

    /// <summary>A swarm spawns wild fish bred from a mother and father, culls to MaxFish and keeps its fish
    /// near; then a fish is adopted, one detached and one killed. A quiet swarm has no timer and no father.</summary>
    public static (PuzzlefishSimulation swarm, PuzzlefishSimulation quiet, PuzzlefishMotion removed, PuzzlefishMotion killed, float farthest) Puzzlefish()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(3);
        // StartingFish 5, MaxFish 8, and a SpawnTime of 0.5 s, which is 30 frames at the default
        // step.
        PuzzlefishSimulation swarm = Swarm("Swarm", 5, 8, 0.5f);
        swarm.mother = Parent("Mother", new float[] { 1, 2, 3 }, new float[] { 4, 5, 6 });
        swarm.father = Parent("Father", new float[] { 7, 8, 9 }, new float[] { 10, 11, 12 });
        // Sits 50 units from the first swarm, far beyond its 3 + 2 reach. It shares the mother
        // Genome object, has a SpawnTime of 0 and no father.
        PuzzlefishSimulation quiet = Swarm("Quiet swarm", 3, 8, 0);
        quiet.transform.position = new Vector3(50, 0, 0);
        quiet.mother = swarm.mother;
        float farthest = 0;
        for (int frame = 1; frame <= 240; frame++)
        {
            Run(1);
            // Keeps the largest distance seen over all 240 frames. Max throws on an empty list, so
            // the swarm needs fish from the first frame on.
            farthest = Mathf.Max(farthest, swarm.Fish.Max(f => Vector3.Distance(f.transform.position, swarm.transform.position)));
            // Prints every 30 frames, that is every 0.50 s, giving eight lines over 4 s.
            if (frame % 30 == 0)
                Console.WriteLine($"{frame * Frame:F2} s: {swarm.Fish.Count} fish, OpenSlots {swarm.OpenSlots}; quiet swarm {quiet.Fish.Count} fish");
        }
        Console.WriteLine("wild fish genes (mother gives 1|4, 2|5, 3|6; father 7|10, 8|11, 9|12):");
        foreach (PuzzlefishMotion fish in swarm.Fish)
            Console.WriteLine($"  {Genes(fish)}");
        // Reads the first quiet fish only, so the quiet swarm must hold at least one fish by now.
        Console.WriteLine($"quiet swarm (no father) fish genes: {Genes(quiet.Fish[0])}");
        Console.WriteLine($"greatest distance of a fish from the swarm: {farthest:F2} (SpawnRadius 3 + ramp 2)");
        // Both adopted fish are Instantiate copies of the swarm's own prefab. This can raise the
        // count past MaxFish 8, and the two frames that follow print how the count and OpenSlots
        // respond.
        PuzzlefishMotion stray = UnityEngine.Object.Instantiate(swarm.BoidPrefab);
        swarm.AddFish(stray);
        swarm.AddFish(UnityEngine.Object.Instantiate(swarm.BoidPrefab));
        Console.WriteLine($"adopted two fish: {swarm.Fish.Count} fish, OpenSlots {swarm.OpenSlots}, the stray's owner {stray.Owner.gameObject.name}");
        for (int i = 0; i < 2; i++)
        {
            Run(1);
            Console.WriteLine($"a frame later: {swarm.Fish.Count} fish, OpenSlots {swarm.OpenSlots}");
        }
        // C# runs the declarators left to right. The fish is removed first, so killed is read from
        // the list after removal.
        PuzzlefishMotion removed = swarm.RemoveFish(swarm.Fish[0]), killed = swarm.Fish[0];
        swarm.KillFish(killed);
        Run(1);
        Console.WriteLine($"removed one and killed one: {swarm.Fish.Count} fish; the removed fish has owner {(removed.Owner ? removed.Owner.gameObject.name : "none")} and is alive: {(bool)removed}; the killed fish is alive: {(bool)killed}");
        return (swarm, quiet, removed, killed, farthest);
    }

    /// <summary>A wall at the origin facing up pushes resting fish at four heights: within Radius 5, in the
    /// ramp, beyond it, and behind the wall.</summary>
    public static PuzzlefishWall PuzzlefishWall()
    {
        Engine.Reset();
        // The swarm starts empty, so only the five fish added below exist. A SpawnRadius of 100
        // puts all five heights well within the swarm's radius.
        PuzzlefishSimulation swarm = Swarm("Swarm", 0, 10, 0);
        swarm.SpawnRadius = 100;
        PuzzlefishWall wall = Add<PuzzlefishWall>("Wall");
        wall.Owner = swarm;
        wall.normalVector = Vector3.up;
        wall.Radius = 5;
        wall.Ramp = 2;
        wall.Strength = 60;
        // Heights against Radius 5 and Ramp 2: 2 is inside the radius, 5.5 and 6 fall in the
        // 5-to-7 ramp, 8 is beyond it, and -1 is below the upward-facing wall.
        foreach (float height in new[] { 2f, 5.5f, 6f, 8f, -1f })
        {
            PuzzlefishMotion fish = swarm.AddFish(UnityEngine.Object.Instantiate(swarm.BoidPrefab));
            fish.transform.position = new Vector3(0, height, 0);
            // Zeroes each velocity so that whatever velocity is printed after one frame was gained
            // in that frame.
            fish.Velocity = Vector3.zero;
        }
        Run(1);
        foreach (PuzzlefishMotion fish in swarm.Fish)
            Console.WriteLine($"fish {Math3d.SignedDistancePlanePoint(wall.normalVector, wall.transform.position, fish.transform.position):F2} from the wall: velocity along the normal 0 before, {Vector3.Dot(fish.Velocity, wall.normalVector):F2} after a frame");
        return wall;
    }

    // The node host's part: a node's parametric object, raw mesh outputs, links, polls and generate.
    public static T Node<T>(string name) where T : Generator3D, new()
    {
        // Wraps a new generator in a fresh parametric object and returns the object's generator
        // cast back to T.
        return (T)new AXParametricObject(name, new T()).generator;
    }

    public static AXParameter Output(string name, AXParameter.DataType type, params string[] meshes)
    {
        // A parametric object with no generator and a single Output parameter stands in as a raw
        // source. Its meshes keep a default transMatrix.
        AXParameter output = new AXParametricObject(name, null).addParameter(new AXParameter(type, AXParameter.ParameterType.Output, "Output"));
        // One AXMesh per given name, all using a material named "Plain". With no names, the list
        // is empty.
        output.meshes = meshes.Select(m => new AXMesh { mesh = new Mesh { name = m }, mat = new Material { name = "Plain" } }).ToList();
        return output;
    }

    public static void Link(Generator3D node, string input, AXParameter output)
    {
        // Finds the input parameter by its name and points its DependsOn at the given output.
        node.parametricObject.getParameter(input).DependsOn = output;
    }

    /// <summary>
    /// Writes one value into three fields so a single call serves bool, int and float parameters.
    /// For example, 0.5 gives boolval true, intval 0 (the cast truncates) and FloatVal 0.5, while
    /// -1 gives true, -1 and -1.
    /// </summary>
    public static void Set(Generator3D node, string name, float value)
    {
        AXParameter parameter = node.parametricObject.getParameter(name);
        parameter.boolval = value != 0;
        parameter.intval = (int)value;
        parameter.FloatVal = value;
    }

    public static GameObject Generate(Generator3D node, bool makeGameObjects = false)
    {
        // Polls the inputs first, then the control values, then generates.
        node.pollInputParmetersAndSetUpLocalReferences();
        node.pollControlValuesFromParmeters();
        // Clears the output meshes before generating. If generate leaves them unset, Describe then
        // prints "nothing" rather than a previous result.
        node.P_Output.meshes = null;
        return node.generate(makeGameObjects, node.parametricObject, false);
    }

    static string Describe(List<AXMesh> meshes)
    {
        // A null list prints "nothing". Otherwise each mesh shows its name and material, then the
        // position, Euler rotation and scale decomposed from its transMatrix.
        return meshes == null ? "nothing" : string.Join(", ", meshes.Select(m => $"{m.mesh.name} ({m.mat.name}) at {AXUtilities.GetPosition(m.transMatrix)}"
            + $" turned {AXUtilities.QuaternionFromMatrix(m.transMatrix).eulerAngles} scaled {AXUtilities.GetScale(m.transMatrix)}"));
    }

    /// <summary>A switcher passes on the meshes of A or B; one with its chosen input unlinked outputs nothing.</summary>
    public static (MeshSwitcher switcher, GameObject made, MeshSwitcher unlinked) MeshSwitcher()
    {
        Engine.Reset();
        MeshSwitcher switcher = Node<MeshSwitcher>("Switcher");
        Link(switcher, "Mesh A", Output("Source A", AXParameter.DataType.Mesh, "Cube"));
        Link(switcher, "Mesh B", Output("Source B", AXParameter.DataType.Mesh, "Cone", "Cylinder"));
        // Set(…, 1) makes boolval true, so A/B picks Mesh A.
        Set(switcher, "A/B", 1);
        Generate(switcher);
        Console.WriteLine($"A/B true: {Describe(switcher.P_Output.meshes)}");
        Set(switcher, "A/B", 0);
        GameObject made = Generate(switcher, true);
        // Compares the first output mesh with the first mesh of the Mesh B source by reference.
        Console.WriteLine($"A/B false: {Describe(switcher.P_Output.meshes)}; copies, not the source's own: {switcher.P_Output.meshes[0] != switcher.parametricObject.getParameter("Mesh B").DependsOn.meshes[0]}");
        Console.WriteLine($"with makeGameObjects: {made.name} holding {string.Join(", ", Children(made.transform).Select(t => t.gameObject.name + " at " + t.position))}");
        // Links only Mesh A and never sets A/B, so A/B keeps whatever value a new node starts
        // with.
        MeshSwitcher unlinked = Node<MeshSwitcher>("Unlinked switcher");
        Link(unlinked, "Mesh A", Output("Source A", AXParameter.DataType.Mesh, "Cube"));
        Generate(unlinked);
        Console.WriteLine($"A/B false with Mesh B unlinked: {Describe(unlinked.P_Output.meshes)}");
        return (switcher, made, unlinked);
    }

    /// <summary>A mesh list of three slots: 0 a cube, 1 a cone and a cylinder, 2 left empty. Where game
    /// objects are made, each source is a switcher passing a raw output on.</summary>
    public static MeshList ThreeSlotList(bool sourceNodes)
    {
        MeshList list = Node<MeshList>("Mesh List");
        // Passing add as true creates slots "Mesh 0" to "Mesh 2" up front. Slot 2 is never linked,
        // and the loop fetches slots 0 and 1 with add false.
        list.getListMeshInputParameter(2, true);
        AXParameter[] sources = { Output("Cube source", AXParameter.DataType.Mesh, "Cube"), Output("Cone source", AXParameter.DataType.Mesh, "Cone", "Cylinder") };
        for (int i = 0; i < 2; i++)
        {
            if (sourceNodes)
            {
                // The switcher is named after its source's parametric object, so the game objects
                // made later carry names like "Cube source".
                MeshSwitcher switcher = Node<MeshSwitcher>(sources[i].parametricObject.Name);
                Link(switcher, "Mesh A", sources[i]);
                Set(switcher, "A/B", 1);
                Generate(switcher);
                // Replaces the raw output with the switcher's output, so the list slot links to a
                // node that has a generator.
                sources[i] = switcher.P_Output;
            }
            list.getListMeshInputParameter(i, false).DependsOn = sources[i];
        }
        return list;
    }

    /// <summary>A selector picks slots of the list by index and by seed, overrides their material, and an
    /// old selector's parameter "Selected Mesh" is renamed.</summary>
    public static (MeshSelector selector, MeshSelector old) MeshSelector()
    {
        Engine.Reset();
        MeshList list = ThreeSlotList(false);
        MeshSelector selector = Node<MeshSelector>("Selector");
        Link(selector, "Mesh List", list.P_Output);
        // Tries slots 1, 0, the empty slot 2, then 3 past the end and -1 below the start.
        foreach (int index in new[] { 1, 0, 2, 3, -1 })
        {
            Set(selector, "SelectedMesh", index);
            Generate(selector);
            Console.WriteLine($"SelectedMesh {index}: {Describe(selector.P_Output.meshes)}");
        }
        Set(selector, "Random Selection", 1);
        // Seed 3 appears twice so the two results for the same seed can be compared.
        foreach (int seed in new[] { 0, 1, 2, 3, 4, 3 })
        {
            // With Random Selection on, the value written to SelectedMesh is the seed this loop
            // prints.
            Set(selector, "SelectedMesh", seed);
            Generate(selector);
            Console.WriteLine($"Random Selection, seed {seed}: {Describe(selector.P_Output.meshes)}");
        }
        Set(selector, "Random Selection", 0);
        Set(selector, "SelectedMesh", 1);
        // A MaterialTool output carrying a material named "Gold" in its parametric object's axMat.
        AXParameter gold = Output("Gold", AXParameter.DataType.MaterialTool);
        gold.parametricObject.axMat = new AXMaterial { mat = new Material { name = "Gold" } };
        Link(selector, "Override Material", gold);
        Generate(selector);
        Console.WriteLine($"SelectedMesh 1, Override Material linked: {Describe(selector.P_Output.meshes)}");
        MeshSelector old = Node<MeshSelector>("Old selector");
        Link(old, "Mesh List", list.P_Output);
        // Renames the parameter to "Selected Mesh" before Set uses that name. The print reads
        // P_SelectedMesh.Name after generate.
        old.parametricObject.getParameter("SelectedMesh").Name = "Selected Mesh";
        Set(old, "Selected Mesh", 1);
        Generate(old);
        Console.WriteLine($"old selector with \"Selected Mesh\" 1: renamed to \"{old.P_SelectedMesh.Name}\", {Describe(old.P_Output.meshes)}");
        return (selector, old);
    }

    /// <summary>
    /// Returns a fresh repeater linked to the given list, with Repeat set to 2.
    /// </summary>
    public static MeshRepeater Repeater(MeshList list)
    {
        MeshRepeater repeater = Node<MeshRepeater>("Repeater");
        Link(repeater, "Mesh List", list.P_Output);
        Set(repeater, "Repeat", 2);
        return repeater;
    }

    /// <summary>A repeater copies the list twice along X, then with each of its options in turn, and last
    /// as game objects.</summary>
    public static (MeshRepeater repeater, GameObject made) MeshRepeater()
    {
        Engine.Reset();
        // Uses switcher nodes as sources, so the game objects made at the end have source nodes
        // behind them.
        MeshList list = ThreeSlotList(true);
        JitterTool jitter = Node<JitterTool>("Jitter");
        jitter.perlinScale = 0.37f;
        jitter.x = 1;
        // Adds an Output parameter of type JitterTool by hand so the jitter node can be linked as
        // an input.
        AXParameter jitterOutput = jitter.parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Output, "Output"));
        // names and values are parallel arrays. Empty arrays leave the repeater's own settings
        // unchanged, and a null values array marks the row that links the jitter instead.
        foreach ((string title, string[] names, float[] values) in new[] {
            ("Repeat 2, Step X 5", new string[0], new float[0]),
            ("Ignore Empty Entries", new[] { "Ignore Empty Entries" }, new[] { 1f }),
            ("Max Nodes 2", new[] { "Max Nodes" }, new[] { 2f }),
            ("Radius 10, Step Angle 90, Step X 0", new[] { "Radius", "Step Angle", "Step X" }, new[] { 10f, 90, 0 }),
            ("Step Rot Y 30, Step Scale X 0.5", new[] { "Step Rot Y", "Step Scale X" }, new[] { 30, 0.5f }),
            ("Random Selection, Random Seed 3", new[] { "Random Selection", "Random Seed" }, new[] { 1f, 3 }),
            ("Jitter Translation (Perlin scale 0.37, x 1)", new string[0], null) })
        {
            // Builds a new repeater for every row, so options set in earlier rows don't carry
            // over.
            MeshRepeater options = Repeater(list);
            if (values == null)
                Link(options, "Jitter Translation", jitterOutput);
            for (int i = 0; i < names.Length; i++)
                Set(options, names[i], values[i]);
            Generate(options);
            // Replace moves each mesh after the first onto its own indented line.
            Console.WriteLine($"{title}:\n  {Describe(options.P_Output.meshes).Replace("), ", ")\n  ")}");
        }
        MeshRepeater repeater = Repeater(list);
        GameObject made = Generate(repeater, true);
        Console.WriteLine($"with makeGameObjects: {made.name} holding");
        foreach (Transform child in Children(made.transform))
            Console.WriteLine($"  {child.gameObject.name} (consumerAddress {child.GetComponent<AXGameObject>().consumerAddress}) at {child.position}");
        return (repeater, made);
    }
}
