// Stand-in for the character controller's player: only the facing that mouse look turns.
using UnityEngine;

public class PlayerMachine : MonoBehaviour
{
    /// <summary>Turns the player's facing about world up.</summary>
    public void RotateFacing(float degrees)
    {
        transform.rotation = Quaternion.AngleAxis(degrees, Vector3.up) * transform.rotation;
    }
}
