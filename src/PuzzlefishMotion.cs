using UnityEngine;

public class PuzzlefishMotion : MonoBehaviour
{
    public float MaxVelocity = 1;
    public Vector3 Velocity;
    public PuzzlefishSimulation Owner;

    public void Setup(Vector3 velocity, PuzzlefishSimulation owner)
    {
        Velocity = velocity;
        Owner = owner;
    }

    /// <summary>
    /// Pushes the fish toward point; strength is per second, so it is scaled by frame time.
    /// </summary>
    public void ApplyImpulse(Vector3 point, float strength)
    {
        Velocity += (point - transform.position).normalized * strength * Time.deltaTime;
    }

    // Update is called once per frame
    void Update()
    {
        // Past SpawnRadius the fish is pulled back to its swarm, from nothing at SpawnRadius to full
        // ContainmentStrength at SpawnRadius + ContainmentRamp and beyond.
        if (Owner != null)
        {
            float distance = Vector3.Distance(transform.position, Owner.transform.position);
            if (distance > Owner.SpawnRadius)
            {
                float ramp = Owner.ContainmentRamp > 0 ? Mathf.Min(1, (distance - Owner.SpawnRadius) / Owner.ContainmentRamp) : 1;
                ApplyImpulse(Owner.transform.position, Owner.ContainmentStrength * ramp);
            }
        }
        Velocity = Vector3.ClampMagnitude(Velocity, MaxVelocity);
        transform.position += Velocity * Time.deltaTime;
    }
}
