using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

// The host's typed commands, one a line, each echoed before it runs.
internal static class Commands
{
    private const float FrameLength = 1f / 60f;

    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try { Execute(words); }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
    }

    private static void Execute(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                for (int i = (int)Math.Round(Number(w[1]) / FrameLength); i > 0; i--) Engine.RunFrame(FrameLength);
                break;
            case "press":
                Action(w[1]).Perform();
                Engine.RunFrame(FrameLength);
                break;
            case "hold":
                float x = Number(w[2]), y = w.Length > 3 ? Number(w[3]) : 0f;
                Action(w[1]).value = x == 0f && y == 0f ? null : w.Length > 3 ? new Vector2(x, y) : x;
                break;
            case "mouse":
                Mouse.current.position.value = new Vector2(Number(w[1]), Number(w[2]));
                break;
            case "click":
                Mouse.current.leftButton.Press();
                Engine.RunFrame(FrameLength);
                break;
            case "key" when w[1] == "escape":
                Keyboard.current.escapeKey.Press();
                Engine.RunFrame(FrameLength);
                break;
            case "call":
                string[] target = w[1].Split('.');
                var (component, method) = Engine.objects.SelectMany(o => o.GetComponents<Component>())
                    .Where(c => c.name == target[0] || c.GetType().Name == target[0])
                    .Select(c => (c, c.GetType().GetMethod(target[1], Type.EmptyTypes)))
                    .FirstOrDefault(m => m.Item2 != null);
                if (method == null) throw new ArgumentException($"no method {w[1]}");
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                break;
            case "show":
                Show(Find(w[1]));
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(' ', w));
                break;
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static InputAction Action(string name) =>
        Scenes.inputActions?.FindActionMap("Player").FindAction(name) ?? throw new ArgumentException($"no action {name}");

    private static GameObject Find(string name) =>
        Engine.objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException($"no object {name}");

    private static void Show(GameObject go)
    {
        Console.WriteLine($"{go.name} at {go.transform.position}, {(go.activeSelf ? "active" : "inactive")}");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            Console.WriteLine("  " + c.GetType().Name);
            for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // The game's own types show their private state too; the stand-ins only their public one.
                BindingFlags declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static
                    | (t.Namespace == null ? BindingFlags.NonPublic : 0);
                foreach (FieldInfo f in t.GetFields(declared).Where(f => !f.Name.Contains('<') && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    Console.WriteLine($"    {f.Name} = {Format(f.GetValue(f.IsStatic ? null : c), 0)}");
                foreach (PropertyInfo p in t.GetProperties(declared).Where(p => p.GetMethod?.IsPublic == true))
                    Console.WriteLine($"    {p.Name} = {Format(p.GetValue(p.GetMethod.IsStatic ? null : c), 0)}");
            }
        }
    }

    // Unity objects by name, collections and serializable data one level deep.
    private static string Format(object value, int depth)
    {
        switch (value)
        {
            case null: return "null";
            case UnityEngine.Object o: return o ? o.name : "null (destroyed)";
            case string s: return '"' + s + '"';
            case IEnumerable items when depth < 2:
                return "[" + string.Join(", ", items.Cast<object>().Select(i => Format(i, depth + 1))) + "]";
            case IEnumerable items: return $"[{items.Cast<object>().Count()} items]";
            default:
                Type type = value.GetType();
                if (depth > 1 || type.Namespace != null || !type.IsDefined(typeof(SerializableAttribute), false)) return value.ToString();
                return "{" + string.Join(", ", type.GetFields().Select(f => $"{f.Name}={Format(f.GetValue(value), depth + 1)}")
                    .Concat(type.GetProperties().Select(p => $"{p.Name}={Format(p.GetValue(value), depth + 1)}"))) + "}";
        }
    }
}
