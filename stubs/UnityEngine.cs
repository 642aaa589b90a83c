// Stand-in for the Unity engine, so that the game's scripts build and run here: values, objects,
// input and the frame that the host runs. It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 up => new(0, 1);
    public static Vector2 down => new(0, -1);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size) => (this.center, extents) = (center, new(size.x / 2, size.y / 2, size.z / 2));
}

public class SerializeField : Attribute
{
}

public class Object
{
    // Removes the object and its children from the scene at once.
    public static void Destroy(GameObject obj)
    {
        // Unity defers destruction until after the current Update loop, so there the object would
        // still be found until then.
        obj.destroyed = true;
        Engine.scene.Remove(obj);
        obj.transform.children.ForEach(child => Destroy(child.gameObject));
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    internal bool destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    internal bool live => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.live);

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        components.Add(new T { gameObject = this });
        return (T)components[^1];
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject Find(string name) => Engine.scene.FirstOrDefault(o => o.live && o.name == name);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.live && o.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position, localScale = new(1, 1, 1);
    internal Transform parent;
    internal readonly List<Transform> children = new();

    /// <summary>
    /// Unlike Unity, the transform is not taken out of a former parent's children, and a null
    /// parent throws instead of detaching it.
    /// </summary>
    public void SetParent(Transform newParent) => (parent = newParent).children.Add(this);

    public Transform GetChild(int index) => children[index];
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    public const float fixedDeltaTime = 0.02f;
    /// <summary>
    /// Fixed at 0.02 seconds every frame, where Unity gives the measured time of the last frame.
    /// </summary>
    public static float deltaTime => fixedDeltaTime;
    public static float time { get; internal set; }
}

public static class Input
{
    internal static HashSet<string> now = new(), before = new();

    public static bool GetKey(string name) => now.Contains(name);
    public static bool GetKeyDown(string name) => now.Contains(name) && !before.Contains(name);
    /// <summary>
    /// Button names are read as key names, where Unity maps buttons to keys through its input
    /// settings.
    /// </summary>
    public static bool GetButtonDown(string name) => GetKeyDown(name);
    /// <summary>
    /// The axis name is ignored and every axis reads the right and left keys, where Unity reads the
    /// axis set up under that name.
    /// </summary>
    public static float GetAxisRaw(string axis) => (GetKey("right") ? 1 : 0) - (GetKey("left") ? 1 : 0);
}

public class Animator : Behaviour
{
    readonly Dictionary<string, float> parameters = new();

    public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetTrigger(string name) => parameters[name] = 1;
    public bool GetBool(string name) => parameters.GetValueOrDefault(name) != 0;
}

public class AudioSource : Behaviour
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
}

// The engine's part: the scene's objects, the coroutines and the frame.
public static class Engine
{
    internal static readonly List<GameObject> scene = new();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new();

    // Runs the routine up to its next yield and keeps it until its wait is over.
    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    // Runs one frame of Time.fixedDeltaTime with these keys held, in Unity's order.
    public static void Frame(params string[] keys)
    {
        Input.now = new(keys);
        Each("Start", true);
        Each("FixedUpdate");
        Physics2D.Step();
        Each("Update");
        routines.RemoveAll(r => r.owner.gameObject.destroyed);
        foreach (var r in routines.Where(r => r.at <= Time.time + 0.001f).ToList())
        {
            routines.Remove(r);
            Resume(r.owner, r.routine);
        }
        Each("LateUpdate");
        SceneManagement.SceneManager.Finish();
        Input.before = Input.now;
        Time.time += Time.fixedDeltaTime;
    }

    // Start goes to the behaviours not started yet, the other messages to those started.
    static void Each(string message, bool start = false)
    {
        foreach (var b in scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
        {
            if (b.gameObject.live && b.enabled && b.started != start)
            {
                b.started = true;
                Call(b, message);
            }
        }
    }

    // Calls the script's own method of that name, private or not, as Unity does.
    internal static void Call(MonoBehaviour b, string message, params object[] args) =>
        b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
}
