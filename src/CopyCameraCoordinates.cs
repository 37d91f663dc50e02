using UnityEngine;

public class CopyCameraCoordinates : MonoBehaviour {
    public Material material;
    public bool UseNonJitteredProjection = false;
    public bool RenderToTexture = false;
    public bool ResetWorldToCamera = false;
    public bool ResetProjection = false;
    Camera cam;
    public OrbitingBody planet;//To copy another planet's shader to this planet.

	// Use this for initialization
	void Start ()
    {
	    // Needs a Camera on this object and a planet whose Body has a Renderer. Renderer.material
	    // gives this renderer its own material instance.
	    cam = GetComponent<Camera>();
        //Grab this planet's shader.
        material = planet.Body.GetComponent<Renderer>().material;

    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (ResetWorldToCamera)
        {
            // The reset runs before the read, so the shader gets the matrix built from the
            // camera's own transform.
            cam.ResetWorldToCameraMatrix();
        }
        material.SetMatrix("_CustomWorldToCamera", cam.worldToCameraMatrix);

        if (ResetProjection)
        {
            cam.ResetProjectionMatrix();
        }
        // GetGPUProjectionMatrix adapts to the graphics API; its second argument picks the
        // render-texture convention.
        material.SetMatrix("_CustomProjection", GL.GetGPUProjectionMatrix(UseNonJitteredProjection ? cam.nonJitteredProjectionMatrix : cam.projectionMatrix, RenderToTexture));

        // calculate the world-space view-projection matrix
        Matrix4x4 viewProjection = GL.GetGPUProjectionMatrix(cam.projectionMatrix, true) * cam.worldToCameraMatrix;
        // pass it to the shader to transform position objects into the gadget's clip-space
        material.SetMatrix("_CustomViewProjection", viewProjection);
    }
}
