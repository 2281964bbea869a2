// Stand-in for Unity's rendering, screen and cursor state: nothing is drawn, the state is kept.
using System;

namespace UnityEngine;

public static class RenderSettings
{
    public static Color fogColor;
}

public static class Screen
{
    public static int width => 1920;
    public static int height => 1080;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public sealed class Camera : Behaviour
{
    public Color backgroundColor;
    public float fieldOfView = 60f;

    // A ray from the camera through a viewport point (0..1 on each axis).
    public Ray ViewportPointToRay(Vector3 p)
    {
        float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        var local = new Vector3((p.x * 2f - 1f) * tan * Screen.width / Screen.height, (p.y * 2f - 1f) * tan, 1f);
        return new Ray(transform.position, transform.rotation * local);
    }
}
