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
    /// Each setter writes world rotation, so every transform gets only its own axis whatever its
    /// parent does.
    /// </summary>
    public void SetAngle(float Y, float P, float R)
    {
        SetYaw(Y);
        SetPitch(P);
        SetRoll(R);
    }

    public void SetYaw(float Y)
    {
        Yaw.rotation = Quaternion.Euler(0, Y, 0);
    }

    public void SetPitch(float P)
    {
        Pitch.rotation = Quaternion.Euler(P, 0, 0);
    }

    public void SetRoll(float R)
    {
        Roll.rotation = Quaternion.Euler(0, 0, R);
    }
}
