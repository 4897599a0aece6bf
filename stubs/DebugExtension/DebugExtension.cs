/*
 * Stand-in for DebugExtension, the editor's debug drawing helpers. The stand-in has no editor
 * view, so nothing is drawn.
 */
using UnityEngine;

public static class DebugExtension
{
    public static void DebugCircle(Vector3 position, Vector3 up, Color color, float radius, float duration, bool depthTest)
    {
    }
}
