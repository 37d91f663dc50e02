using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Near
{
    /// <summary>
    /// Passes when the straight-line distance is below the tolerance, so a small error spread over
    /// all three axes still counts as equal.
    /// </summary>
    public static void Equal(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
    }
}

public class CameraTests
{
    static float[] Apply(Matrix4x4 m, Vector3 p)
    {
        // Treats p as (x, y, z, 1), so row r gives m[r,0]x + m[r,1]y + m[r,2]z + m[r,3],
        // translation column included; all four homogeneous components come back, w not divided
        // out.
        return Enumerable.Range(0, 4).Select(r => m[r, 0] * p.x + m[r, 1] * p.y + m[r, 2] * p.z + m[r, 3]).ToArray();
    }

    [Fact]
    public void EclipseCamStaresAtItsTargetAndClipsAtItsCentre()
    {
        EclipseCam eclipse = Scenes.Eclipse();

        Near.Equal(new Vector3(0, -0.6f, 0.8f), eclipse.transform.forward);
        Assert.Equal(10, eclipse.GetComponent<Camera>().farClipPlane, 4);
    }

    [Fact]
    public void ScreenSpaceSizeDividesTheScreenAndSkipsAMissingCamera()
    {
        ScreenSpaceSizeController[] controllers = Scenes.ScreenSize();

        Assert.Equal((480, 270), (controllers[0].cam.targetTexture.width, controllers[0].cam.targetTexture.height));
        Assert.Equal((480f, 270f), (controllers[0].mat.GetFloat("_Width"), controllers[0].mat.GetFloat("_Height")));
        Assert.Null(controllers[1].cam);
        Assert.Equal((960f, 540f), (controllers[1].mat.GetFloat("_Width"), controllers[1].mat.GetFloat("_Height")));
    }

    [Fact]
    public void SolarCamerasRebuildTheirTexturesOnlyWhenTheScreenChanges()
    {
        SolarSystemCameraManager manager = Scenes.SolarCameras();
        Texture sky = manager.SkyCam.targetTexture;
        Scenes.Run(1);

        // The frame at an unchanged screen size keeps the very same texture object, compared by
        // reference.
        Assert.Same(sky, manager.SkyCam.targetTexture);
        Assert.Equal((1280, 720), (sky.width, sky.height));
        Assert.Equal((1280, 720), (manager.PlanetsCam.targetTexture.width, manager.PlanetsCam.targetTexture.height));
        Assert.Same(sky, manager.CombinationMaterial.GetTexture("_Atmosphere"));
        Assert.Same(manager.PlanetsCam.targetTexture, manager.CombinationMaterial.GetTexture("_Planets"));
        Assert.Equal((1280f, 720f), (manager.CombinationMaterial.GetFloat("_Width"), manager.CombinationMaterial.GetFloat("_Height")));
        Texture planets = manager.PlanetsCam.targetTexture;
        Screen.SetResolution(1920, 1080, false);
        Scenes.Run(1);
        // A destroyed engine object converts to false, so these show that both old textures were
        // destroyed once the resolution changed.
        Assert.False(sky);
        Assert.False(planets);
    }

    [Fact]
    public void CopyCameraCoordinatesSetsThePlanetsOwnMaterial()
    {
        CopyCameraCoordinates copy = Scenes.CopyCamera();
        Transform cam = copy.transform;
        Vector3 ahead = cam.position + cam.forward * 2;

        Renderer body = copy.planet.Body.GetComponent<Renderer>();
        Assert.Same(body.material, copy.material);
        Assert.Equal("Planet Shader", copy.material.name);
        // ResetWorldToCamera dropped the custom identity: the matrix is the transform's again.
        Assert.Equal(new[] { 0f, 0f, -2f, 1f }, Apply(copy.material.GetMatrix("_CustomWorldToCamera"), ahead).Select(v => (float)System.Math.Round(v, 4)));
        // The perspective projection copies the camera-space distance into w, so a point 2 units
        // ahead gives w = 2.
        Assert.Equal(2, Apply(copy.material.GetMatrix("_CustomViewProjection"), ahead)[3], 4);
        Assert.Equal(2, copy.material.GetMatrix("_CustomProjection")[0, 0]);
    }

    [Fact]
    public void ThicknessMapHoldsNormalisedThicknessEntryAndCoverage()
    {
        ThicknessMapRenderer baker = Scenes.Thickness();
        ImageResult png = ImageResult.FromMemory(File.ReadAllBytes(Application.dataPath + baker.FilePath), ColorComponents.RedGreenBlueAlpha);
        // PNG rows run top first, so texture row j is PNG row 15 − j, four bytes a pixel; Pixel(0,
        // 0) starts at byte (15 × 16 + 0) × 4 = 960.
        byte[] Pixel(int i, int j) => png.Data.Skip(((15 - j) * 16 + i) * 4).Take(4).ToArray();

        Assert.False(baker.Render);
        Assert.Equal((16, 16), (png.Width, png.Height));
        // Alpha 0 marks the corner pixel as not covered.
        Assert.Equal(0, Pixel(0, 0)[3]);
        Assert.Equal(255, Enumerable.Range(0, 256).Max(k => Pixel(k % 16, k / 16)[0]));
        // Through the middle the ray crosses the full depth; the entry is 4 of the 10 units of range.
        Assert.InRange(Pixel(8, 8)[0], 250, 255);
        // The 0.4 entry becomes round(0.4 × 255) = 102 in the green channel.
        Assert.Equal(102, Pixel(8, 8)[1]);
        Assert.Equal(255, Pixel(8, 8)[3]);
        // Near the edge the ray leaves through the side after a short way.
        Assert.InRange(Pixel(4, 8)[0], 1, 127);
        Assert.Equal(255, Pixel(4, 8)[3]);
    }
}
