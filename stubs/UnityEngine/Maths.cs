// Stand-in for Unity's maths types: Vector2, Vector3, Quaternion (Euler order Z, X, Y), Color,
// Mathf and Random, with the members that the game calls.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator *(Vector2 v, float d) => new(v.x * d, v.y * d);
    public override string ToString() => $"({x:0.##}, {y:0.##})";
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 up => new(0f, 1f, 0f);
    public static Vector3 right => new(1f, 0f, 0f);
    public static Vector3 forward => new(0f, 0f, 1f);
    /// <summary>
    /// A zero vector here divides by zero and gives NaN components, whereas Unity's normalized
    /// returns the zero vector for very small magnitudes.
    /// </summary>
    public Vector3 normalized => this * (1f / MathF.Sqrt(x * x + y * y + z * z));

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 v, float d) => new(v.x * d, v.y * d, v.z * d);
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new(0f, 0f, 0f, 1f);

    // Z first, then X, then Y, as Unity does.
    public static Quaternion Euler(float x, float y, float z)
    {
        float h = Mathf.Deg2Rad * 0.5f;
        return new Quaternion(0f, MathF.Sin(y * h), 0f, MathF.Cos(y * h))
            * new Quaternion(MathF.Sin(x * h), 0f, 0f, MathF.Cos(x * h))
            * new Quaternion(0f, 0f, MathF.Sin(z * h), MathF.Cos(z * h));
    }

    public Vector3 eulerAngles => new(
        Degrees(MathF.Asin(Mathf.Clamp(2f * (w * x - y * z), -1f, 1f))),
        Degrees(MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y))),
        Degrees(MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z))));

    private static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360f) % 360f;

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(p.x, p.y, p.z);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color black => new(0f, 0f, 0f);

    public static Color Lerp(Color a, Color b, float t) => new(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t),
        Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));

    public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180f;
    public const float Rad2Deg = 180f / MathF.PI;

    public static float Max(float a, float b) => MathF.Max(a, b);
    public static float Clamp(float v, float min, float max) => MathF.Min(MathF.Max(v, min), max);
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    /// <summary>
    /// A fixed 1e-5 tolerance; Unity's Approximately scales its tolerance with the larger
    /// magnitude, so large values compare differently.
    /// </summary>
    public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-5f;

    public static float MoveTowards(float current, float target, float maxDelta) =>
        MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;

    public static float DeltaAngle(float current, float target)
    {
        float delta = ((target - current) % 360f + 360f) % 360f;
        return delta > 180f ? delta - 360f : delta;
    }
}

public static class Random
{
    private static readonly System.Random rng = new();
    /// <summary>
    /// NextDouble stays below 1, so this never returns max, while Unity's float Range includes max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}
