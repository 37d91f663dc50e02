// Stand-in for the Math3d helper library: the plane functions the scripts call. Normals are unit vectors.
using UnityEngine;

public static class Math3d
{
    public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
    {
        return vector - planeNormal * Vector3.Dot(vector, planeNormal);
    }

    public static float SignedDistancePlanePoint(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        return Vector3.Dot(planeNormal, point - planePoint);
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        return point - planeNormal * SignedDistancePlanePoint(planeNormal, planePoint, point);
    }
}
