// A plain stand-in for the Unity engine: the members that src/ calls, with no rendering and no collision
// response; Engine is for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
#pragma warning disable CS0660, CS0661

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // A destroyed object equals null.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Destruction happens at once here, unlike Unity, which delays it until after the current
    /// Update loop, so a destroyed object already equals null on the next line.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is { destroyed: false })
        {
            obj.Remove();
        }
    }
    internal virtual void Remove() => destroyed = true;
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    private bool active = true;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => active && (transform.parent?.gameObject.activeInHierarchy ?? true);
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new() { gameObject = this };
        components.Add(component);
        (component as MonoBehaviour)?.Send("Awake");
        return component;
    }

    internal override void Remove()
    {
        base.Remove();
        Engine.objects.Remove(this);
        foreach (Object o in components.ToArray<Object>().Concat(Engine.objects.Where(o => o.transform.parent == transform).ToArray()))
        {
            Destroy(o);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name => gameObject.name;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;

    internal override void Remove()
    {
        base.Remove();
        gameObject.components.Remove(this);
    }
}

// Children keep their offset from the parent.
public class Transform : Component
{
    private Transform parentTransform;
    private Vector3 local;

    public Vector3 position
    {
        get => parentTransform is null ? local : parentTransform.position + local;
        set => local = parentTransform is null ? value : value - parentTransform.position;
    }

    public Transform parent
    {
        get => parentTransform;
        set => (parentTransform, local) = (value, value is null ? position : position - value.position);
    }
}

public class RectTransform : Component
{
    public Vector2 anchoredPosition;
}

public class MonoBehaviour : Component
{
    internal bool started;
    internal readonly List<IEnumerator> routines = new();

    public void StartCoroutine(IEnumerator routine)
    {
        // Every yield waits exactly one frame here, whatever value it yields, unlike Unity, where
        // a yielded WaitForSeconds or nested coroutine sets the wait.
        if (routine.MoveNext())
        {
            routines.Add(routine);
        }
    }

    internal void Send(string message, params object[] args)
    {
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

public class Collider2D : Component
{
    public bool isTrigger;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new(1, 1);

    internal bool Overlaps(BoxCollider2D other)
    {
        Vector2 gap = transform.position - other.transform.position, reach = (size + other.size) * 0.5f;
        return Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y;
    }

    // How far along a unit direction the box is first touched (0 when it holds the origin), or null.
    internal float? Enter(Vector2 origin, Vector2 direction, float distance)
    {
        float near = 0, far = distance;
        Vector2 from = origin - (Vector2)transform.position;
        foreach (var (start, step, half) in new[] { (from.x, direction.x, size.x / 2), (from.y, direction.y, size.y / 2) })
        {
            float a = (-half - start) / step, b = (half - start) / step;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
        }
        return near <= far ? near : null;
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public struct RaycastHit2D
{
    public Collider2D collider;
}

public static class Physics2D
{
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        return new RaycastHit2D
        {
            collider = Engine.Live<BoxCollider2D>().Where(box => (layerMask & 1 << box.gameObject.layer) != 0)
                .Select(box => (box, along: box.Enter(origin, direction, distance))).Where(hit => hit.along != null)
                .OrderBy(hit => hit.along).FirstOrDefault().box
        };
    }
}

public struct LayerMask
{
    private static List<string> layers;
    private int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);

    // From ProjectSettings/TagManager.asset in the build output; -1 for an undefined name.
    public static int NameToLayer(string layerName)
    {
        layers ??= File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
            .SkipWhile(line => line.Trim() != "layers:").Skip(1).TakeWhile(line => line.Trim().StartsWith('-'))
            .Select(line => line.Trim('-', ' ')).ToList();
        return layers.IndexOf(layerName);
    }
}

public record struct Vector2(float x, float y)
{
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);

    // The exact critically damped spring with omega = 2 / smoothTime, over one frame.
    public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
    {
        float omega = 2 / smoothTime, decay = MathF.Exp(-omega * Time.deltaTime);
        Vector2 offset = current - target, push = (currentVelocity + offset * omega) * Time.deltaTime;
        currentVelocity = (currentVelocity - push * omega) * decay;
        return target + (offset + push) * decay;
    }
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 left => new(-1, 0, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public static class Mathf
{
    public static float Round(float f) => MathF.Round(f);
}

public static class Time
{
    public static float timeScale = 1;
    /// <summary>
    /// deltaTime is a fixed sixtieth of a second times timeScale here, unlike Unity, which measures
    /// the real frame time.
    /// </summary>
    public static float deltaTime => timeScale / 60;
}

public enum KeyCode
{
    W, A, S, D, R, Escape
}

// The host presses and releases keys; a key is down in the frame it was pressed.
public static class Input
{
    private static readonly HashSet<KeyCode> held = new(), pressed = new();

    public static void Press(KeyCode key) => _ = held.Add(key) && pressed.Add(key);
    public static void Release(KeyCode key) => held.Remove(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    /// <summary>
    /// The axis jumps straight to -1, 0 or 1 and reads only WASD here, unlike Unity's default
    /// Horizontal and Vertical axes, which ramp toward those values and also read the arrow keys.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? Held(KeyCode.D) - Held(KeyCode.A) : Held(KeyCode.W) - Held(KeyCode.S);
    private static float Held(KeyCode key) => held.Contains(key) ? 1 : 0;
    internal static void EndFrame() => pressed.Clear();
}

public static class Application
{
    public static bool quitRequested;
    /// <summary>
    /// Quit only sets a flag that the host reads, while Unity's Quit shuts down the running
    /// application.
    /// </summary>
    public static void Quit() => quitRequested = true;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

    public static IEnumerable<GameObject> Objects => objects;
    internal static T[] Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

    // A queued scene load, rigidbodies and trigger enters, Start, Update, coroutines, then key presses end.
    public static void Frame()
    {
        SceneManagement.SceneManager.LoadQueued();
        foreach (Rigidbody2D body in Live<Rigidbody2D>())
        {
            body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
        }
        BoxCollider2D[] boxes = Live<BoxCollider2D>();
        var overlaps = boxes.Where(box => box.GetComponent<Rigidbody2D>() != null)
            .SelectMany(body => boxes.Where(box => box.isTrigger && box.gameObject != body.gameObject && box.Overlaps(body)).Select(box => (body, box))).ToHashSet();
        foreach (var (body, box) in overlaps.Except(touching))
        {
            // Only the rigidbody's behaviours receive OnTriggerEnter2D here, and no stay or exit
            // messages are sent; Unity sends the enter message to the trigger's object too.
            body.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send("OnTriggerEnter2D", box));
        }
        touching = overlaps;
        MonoBehaviour[] behaviours = Live<MonoBehaviour>();
        var waiting = behaviours.SelectMany(b => b.routines.Select(routine => (b, routine))).ToArray();
        foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
        {
            b.started = true;
            b.Send("Start");
        }
        foreach (MonoBehaviour b in behaviours.Where(b => b != null))
        {
            b.Send("Update");
        }
        foreach (var (b, routine) in waiting.Where(w => w.b != null && !w.routine.MoveNext()))
        {
            b.routines.Remove(routine);
        }
        Input.EndFrame();
    }
}
