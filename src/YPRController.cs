using UnityEngine;

public class YPRController : MonoBehaviour
{
    public Transform Yaw;
    public Transform Pitch;
    public Transform Roll;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Each setter writes local rotation, so every transform adds its own axis to its parent's turn.
    /// </summary>
    public void SetAngle(float Y, float P, float R)
    {
        SetYaw(Y);
        SetPitch(P);
        SetRoll(R);
    }

    public void SetYaw(float Y)
    {
        Yaw.localRotation = Quaternion.Euler(0, Y, 0);
    }

    public void SetPitch(float P)
    {
        Pitch.localRotation = Quaternion.Euler(P, 0, 0);
    }

    public void SetRoll(float R)
    {
        Roll.localRotation = Quaternion.Euler(0, 0, R);
    }
}
