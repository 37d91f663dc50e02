using UnityEngine;

public class OrbitingBody : MonoBehaviour {
    //The planet's visible body. Its Renderer holds the planet's shader.
    public GameObject Body;
}
