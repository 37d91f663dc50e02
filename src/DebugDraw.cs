using UnityEngine;

public static class DebugDraw
{
    /// <summary>
    /// Three lines of length 2 * size through position, one along each axis.
    /// </summary>
    public static void DrawCross(Vector3 position, Color color, float size, float duration)
    {
        Debug.DrawLine(position - Vector3.right * size, position + Vector3.right * size, color, duration);
        Debug.DrawLine(position - Vector3.up * size, position + Vector3.up * size, color, duration);
        Debug.DrawLine(position - Vector3.forward * size, position + Vector3.forward * size, color, duration);
    }
}
