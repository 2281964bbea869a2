// Stand-in for Unity's Input System: an asset of action maps, actions that fire only while their map
// is enabled, the mouse and the keyboard. The host sets values, performs actions and presses buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public sealed class InputActionAsset : ScriptableObject
{
    public readonly List<InputActionMap> maps = new();
    public InputActionMap FindActionMap(string mapName) => maps.Find(m => m.name == mapName);
}

public sealed class InputActionMap
{
    public readonly string name;
    private readonly List<InputAction> actions = new();
    internal bool enabled;

    public InputActionMap(string name, params string[] actionNames)
    {
        this.name = name;
        foreach (string action in actionNames) actions.Add(new InputAction { name = action, map = this });
    }

    public InputAction FindAction(string actionName) => actions.Find(a => a.name == actionName);
    public void Enable() => enabled = true;
    public void Disable() => enabled = false;
}

public sealed class InputAction
{
    public struct CallbackContext { }

    internal string name;
    internal InputActionMap map;

    // What the bound control reads now: a float, a Vector2, or null when released.
    public object value;

    public event Action<CallbackContext> performed;

    public T ReadValue<T>() where T : struct => value is T v ? v : default;
    public bool IsPressed() => value != null;
    public void Perform() { if (map.enabled) performed?.Invoke(new CallbackContext()); }
}

public sealed class ButtonControl
{
    private int pressedFrame = -1;
    public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

    // Pressed in the next frame that runs.
    public void Press() => pressedFrame = Time.frameCount + 1;
}

public sealed class Vector2Control
{
    public Vector2 value = new(Screen.width / 2f, Screen.height / 2f);
    public Vector2 ReadValue() => value;
}

public sealed class Mouse
{
    public static Mouse current { get; } = new();
    public readonly Vector2Control position = new();
    public readonly ButtonControl leftButton = new();
}

public sealed class Keyboard
{
    public static Keyboard current { get; } = new();
    public readonly ButtonControl escapeKey = new();
}
