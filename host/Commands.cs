/*
 * Takes one typed line, echoes it and dispatches on its first word to drive the running game:
 * stepping frames, feeding the Player input actions, the mouse and Escape, calling a method on a
 * component, or printing an object's state. Input commands go through Act, which applies the input
 * and then runs one frame. An exception from parsing, a lookup or a called method is caught and
 * printed, so the read loop goes on.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

// The typed commands, one a line, each echoed before it runs.
internal static class Commands
{
    private const float FrameLength = 1f / 60f;

    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.FirstOrDefault())
            {
                case null: break;
                case "wait":
                    // Seconds become whole frames: wait 0.5 runs 30 frames of 1/60 s, and a time
                    // under half a frame runs none.
                    for (int i = (int)Math.Round(Number(w[1]) / FrameLength); i > 0; i--) Engine.RunFrame(FrameLength);
                    break;
                case "press": Act(() => Action(w[1]).Perform()); break;
                case "hold":
                    float x = Number(w[2]), y = w.Length > 3 ? Number(w[3]) : 0f;
                    // hold Move 0 1 stores Vector2 (0, 1), hold Sprint 1 stores the float 1, and
                    // all-zero values store null, which reads as released; no frame runs, and the
                    // value stays until the next hold.
                    Action(w[1]).value = x == 0f && y == 0f ? null : w.Length > 3 ? new Vector2(x, y) : x;
                    break;
                case "mouse": Mouse.current.position.value = new Vector2(Number(w[1]), Number(w[2])); break;
                case "click": Act(Mouse.current.leftButton.Press); break;
                // Only key escape is handled; any other key falls through to unknown command.
                case "key" when w[1] == "escape": Act(Keyboard.current.escapeKey.Press); break;
                case "call":
                    string[] target = w[1].Split('.');
                    // call PauseMenu.Resume takes the first component whose name or type name is
                    // PauseMenu and that has a public parameterless Resume; with no match the
                    // tuple is (null, null) and the throw below reports it. DoNotWrapExceptions
                    // lets the method's own message reach the catch.
                    var (component, method) = Engine.objects.SelectMany(o => o.GetComponents<Component>())
                        .Where(c => c.name == target[0] || c.GetType().Name == target[0])
                        .Select(c => (c, c.GetType().GetMethod(target[1], Type.EmptyTypes)))
                        .FirstOrDefault(m => m.Item2 != null);
                    (method ?? throw new ArgumentException("no method " + w[1])).Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    break;
                case "show": Show(w[1]); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    // Input is read in the frame that follows it.
    private static void Act(Action input)
    {
        input();
        Engine.RunFrame(FrameLength);
    }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same in every locale; bad text throws and Run reports
    /// it.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Before the game scene is built, inputActions is null and this reports no action.
    /// </summary>
    private static InputAction Action(string name) =>
        Scenes.inputActions?.FindActionMap("Player").FindAction(name) ?? throw new ArgumentException("no action " + name);

    // A GameObject's position, active state and its components' fields and properties
    // (the game's private ones too, the stand-ins' public ones).
    private static void Show(string name)
    {
        GameObject go = Engine.objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);
        Console.WriteLine($"{go.name} at {go.transform.position}, {(go.activeSelf ? "active" : "inactive")}");
        foreach (Component c in go.GetComponents<Component>().Where(c => c is not Transform))
        {
            Console.WriteLine("  " + c.GetType().Name);
            // Walks from the component's type up to the engine base it stops at, taking each
            // level's declared members once, private ones only for the game's types, which have no
            // namespace. Compiler-made backing fields and delegate fields are skipped.
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Collider); t = t.BaseType)
                foreach (MemberInfo m in t.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance
                    | BindingFlags.Static | (t.Namespace == null ? BindingFlags.NonPublic : 0)))
                    if (m is FieldInfo { IsSpecialName: false } f && !f.Name.Contains('<') && !f.FieldType.IsSubclassOf(typeof(Delegate)))
                        Console.WriteLine($"    {m.Name} = {Format(f.GetValue(c), 0)}");
                    else if (m is PropertyInfo { GetMethod.IsPublic: true } p)
                        Console.WriteLine($"    {m.Name} = {Format(p.GetValue(c), 0)}");
        }
    }

    /// <summary>
    /// Strings are matched before IEnumerable because a string is one. A list at depth 0 shows its
    /// items at depth 1; an item of a game type expands its fields and properties at depth 2, where
    /// a further list shows as [...] and a further game type falls to ToString.
    /// </summary>
    private static string Format(object value, int depth) => value switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null (destroyed)",
        string s => '"' + s + '"',
        IEnumerable items => depth > 1 ? "[...]" : "[" + string.Join(", ", items.Cast<object>().Select(i => Format(i, depth + 1))) + "]",
        _ when value.GetType().Namespace == null && depth < 2 && !value.GetType().IsEnum =>
            "{" + string.Join(", ", value.GetType().GetFields().Select(f => $"{f.Name}={Format(f.GetValue(value), depth + 1)}")
                .Concat(value.GetType().GetProperties().Select(p => $"{p.Name}={Format(p.GetValue(value), depth + 1)}"))) + "}",
        _ => value.ToString()
    };
}
