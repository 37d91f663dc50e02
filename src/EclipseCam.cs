using UnityEngine;

public class EclipseCam : MonoBehaviour {
    //Make sure this is the hidden camera object.
    //NOT the child object of the camera (that is the shadow camera.

    public OrbitingBody target;
    Camera cam;

    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        //Keep the camera staring at the planet.
        transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);
        // The far plane sits at the target's center distance, so anything past the planet's center
        // is clipped.
        cam.farClipPlane = Vector3.Distance(transform.position, target.transform.position);
    }
}
