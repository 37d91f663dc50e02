/*
 * Once at start, divides the screen size by the chosen Size value, resizes this object's camera
 * target texture to match, and passes the reduced size to its renderer's shared material.
 */
using UnityEngine;

public class ScreenSpaceSizeController : MonoBehaviour {
    /// <summary>
    /// Each value is the divisor applied to both screen dimensions.
    /// </summary>
    public enum SizeOption {
        FULL = 1,
        HALF = 2,
        QUARTER = 4,
        EIGHTH = 8
    }
    public SizeOption Size = SizeOption.FULL;

    public Camera cam;
    public MeshRenderer foundRenderer;
    public Material mat;
	// Use this for initialization
	void Start () {
        cam = GetComponent<Camera>();
        // QUARTER gives 1/4 = 0.25, so a 1920x1080 screen becomes 480x270.
        float factor = 1.0f / (int)Size;
        if(cam != null && cam.targetTexture != null)
        {
            cam.targetTexture.width = (int)(Screen.width * factor);
            cam.targetTexture.height = (int)(Screen.height * factor);
        }

        foundRenderer = GetComponent<MeshRenderer>();
        if(foundRenderer != null)
        {
            mat = foundRenderer.sharedMaterial;

            mat.SetFloat("_Width", Screen.width * factor);
            mat.SetFloat("_Height", Screen.height * factor);
        }
    }
}
