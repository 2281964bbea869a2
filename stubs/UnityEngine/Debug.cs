// Stand-in for UnityEngine.Debug, which writes to the console, and the attributes the scripts use.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public sealed class SerializeField : Attribute { }
public sealed class HeaderAttribute(string header) : Attribute { }
public sealed class TooltipAttribute(string tooltip) : Attribute { }
public sealed class RangeAttribute(float min, float max) : Attribute { }
public sealed class ContextMenu(string itemName) : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent(Type type) : Attribute
{
    public readonly Type type = type;
}
