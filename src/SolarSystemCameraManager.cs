using UnityEngine;

public class SolarSystemCameraManager : MonoBehaviour {
    //Assign this as the parent of PlanetsCam, SkyCam, and CombinationMaterial
    public Camera PlanetsCam;//parent of OuterCameraAttachment
    public Camera SkyCam;//gameplay camera, captures the Sky texture.
    public Material CombinationMaterial;

    float lastWidth, lastHeight;

	// Use this for initialization
	void Start () {
        Regenerate();
    }
	
	// Update is called once per frame
	void Update () {
        // Any change in screen size rebuilds both textures at the new resolution.
        if (lastHeight != Screen.height || lastWidth != Screen.width)
        {
            Regenerate();
        }
	}
    public void Regenerate()
    {
        // Each call destroys the textures of the last call and makes new screen-sized ones with a
        // 24-bit depth buffer.
        Destroy(SkyCam.targetTexture);
        Destroy(PlanetsCam.targetTexture);
        RenderTexture SkyTexture = new RenderTexture(Screen.width, Screen.height, 24);
        SkyCam.targetTexture = SkyTexture;

        RenderTexture PlanetTexture = new RenderTexture(Screen.width, Screen.height, 24);
        PlanetsCam.targetTexture = PlanetTexture;

        CombinationMaterial.SetTexture("_Atmosphere", SkyTexture);
        CombinationMaterial.SetTexture("_Planets", PlanetTexture);
        // The combination shader gets the size in pixels, matching the textures.
        CombinationMaterial.SetFloat("_Width", Screen.width);
        CombinationMaterial.SetFloat("_Height", Screen.height);
        // Stored only after the rebuild, so Update does nothing again until the size changes.
        lastWidth = Screen.width;//shift to floats
        lastHeight = Screen.height;
    }
}
