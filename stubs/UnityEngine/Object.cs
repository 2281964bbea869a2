// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour, MonoBehaviour and
// ScriptableObject: the object model of the engine, with Unity's null (a destroyed object == null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Unity's null is modelled by a destroyed flag that ==, != and the bool conversion read;
/// activation, enable changes and coroutines go through Engine.
/// </summary>
public class Object
{
    public string name;
    internal bool destroyed;

    /// <summary>
    /// The flag is set at once, so the object equals null right after this call, unlike Unity,
    /// which destroys at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject go && go) Engine.DestroyObject(go);
        else if (obj is Component c && c) Engine.DestroyComponent(c);
        if (obj is not null) obj.destroyed = true;
    }

    /// <summary>
    /// Any Object that is neither a GameObject nor a Component throws InvalidCastException here,
    /// while Unity accepts it.
    /// </summary>
    public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).kept = true;

    private static bool IsNull(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
    public override int GetHashCode() => base.GetHashCode();
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal readonly List<GameObject> children = new();
    internal bool kept;

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this, name = name };
        Engine.objects.Add(this);
    }

    // Adds what [RequireComponent] asks first; Awake and OnEnable run now unless a scene is loading.
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    private Component AddComponent(Type type)
    {
        foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            if (!components.Any(req.type.IsInstanceOfType)) AddComponent(req.type);
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        c.name = name;
        components.Add(c);
        if (!Engine.loading && activeInHierarchy) Engine.Activate(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T[] GetComponentsInChildren<T>() => (activeInHierarchy ? components.OfType<T>() : Enumerable.Empty<T>())
        .Concat(children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        bool was = activeInHierarchy;
        activeSelf = value;
        if (!Engine.loading && was != activeInHierarchy) Propagate(this, value);
    }

    private static void Propagate(GameObject go, bool on)
    {
        foreach (Component c in go.components.ToArray())
            if (on) Engine.Activate(c); else Engine.Deactivate(c);
        foreach (GameObject child in go.children.ToArray())
            if (child.activeSelf) Propagate(child, on);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; t != null; t = t.parent)
            if (t.GetComponent<T>() is T found) return found;
        return default;
    }
}

public class Behaviour : Component
{
    private bool _enabled = true;
    internal bool awoken;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            if (awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    /// <summary>
    /// Starts even on an inactive object, where Unity logs an error and starts nothing.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var co = new Coroutine(this, routine);
        Engine.coroutines.Add(co);
        co.Step();
        return co;
    }

    public void StopCoroutine(Coroutine routine) => routine.done = true;

    public void StopAllCoroutines() => Engine.coroutines.FindAll(co => co.owner == this).ForEach(co => co.done = true);
}
