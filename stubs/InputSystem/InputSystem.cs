// Stand-in for Unity's Input System: an asset of action maps, actions that fire only while their map
// is enabled, and the mouse and keyboard. The host sets values, performs actions and presses buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionAsset : ScriptableObject
    {
        public readonly List<InputActionMap> maps = new List<InputActionMap>();
        public InputActionMap FindActionMap(string mapName) => maps.Find(m => m.name == mapName);
    }

    public sealed class InputActionMap
    {
        public readonly string name;
        public readonly List<InputAction> actions = new List<InputAction>();
        public bool enabled { get; private set; }

        public InputActionMap(string name, params string[] actionNames)
        {
            this.name = name;
            foreach (string action in actionNames) actions.Add(new InputAction(action, this));
        }

        public InputAction FindAction(string actionName) => actions.Find(a => a.name == actionName);
        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; }
    }

    public sealed class InputAction
    {
        public struct CallbackContext { }

        public readonly string name;
        private readonly InputActionMap map;

        // What the bound control reads now: a float, a Vector2, or null when released.
        public object value;

        public event Action<CallbackContext> performed;

        internal InputAction(string name, InputActionMap map) { this.name = name; this.map = map; }

        public T ReadValue<T>() where T : struct => value is T v ? v : default;

        public bool IsPressed() => value is float f ? f != 0f : value is Vector2 v && (v.x != 0f || v.y != 0f);

        public void Perform()
        {
            if (map.enabled) performed?.Invoke(new CallbackContext());
        }
    }

    namespace Controls
    {
        public sealed class ButtonControl
        {
            private int pressedFrame = -1;
            public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

            // Pressed for the next frame that runs.
            public void Press() { pressedFrame = Time.frameCount + 1; }
        }

        public sealed class Vector2Control
        {
            public Vector2 value;
            public Vector2 ReadValue() => value;
        }
    }

    public sealed class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public readonly Controls.Vector2Control position = new Controls.Vector2Control { value = new Vector2(Screen.width / 2f, Screen.height / 2f) };
        public readonly Controls.ButtonControl leftButton = new Controls.ButtonControl();
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public readonly Controls.ButtonControl escapeKey = new Controls.ButtonControl();
    }
}
