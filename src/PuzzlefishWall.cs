using UnityEngine;

public class PuzzlefishWall : MonoBehaviour {
    /// <summary>
    /// assign the last listed puzzlefish simulation object, in order to connect this wall to all succeeding fish
    /// </summary>
    public PuzzlefishSimulation Owner;
    /// <summary>
    /// the normal of this plane, in relation to the normal's origin point which is the transform.position above.
    /// </summary>
    public Vector3 normalVector;
    //the radius at which the plane will exert force.
    public float Radius = 5;
    /// <summary>
    /// the Ramp of the force at which the plane will push the fish away.
    /// AKA when the distance is equal to Radius, the strength of the plane to fish is equal to Strength, and when the distance is equal to Radius + Ramp, the strength of the plane vs fish is equal to 0.
    /// </summary>
    public float Ramp = 2;
    /// <summary>
    /// the maximum strength of the plane vs a fish.
    /// </summary>
    public float Strength;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // ApplyImpulse must not add or remove fish here, because changing a List during foreach
        // throws.
        foreach (PuzzlefishMotion fish in Owner.Fish)
        {
            // Fish behind the plane give a negative distance, which is below Radius, so they get
            // full Strength.
            float distance = Math3d.SignedDistancePlanePoint(normalVector, this.transform.position, fish.transform.position);
            if (distance < Radius + Ramp)
            {
                if (distance < Radius)
                {
                    fish.ApplyImpulse(fish.transform.position + normalVector, Strength);
                }
                else
                {
                    // Linear ramp down from full Strength at Radius: with Radius 5, Ramp 2 and
                    // distance 6, the fish gets half of Strength. With Ramp 0 this branch never
                    // runs, so there is no division by zero.
                    fish.ApplyImpulse(fish.transform.position + normalVector, Strength * ((Radius + Ramp - distance) / Ramp));
                }
            }
        }
	}
}
