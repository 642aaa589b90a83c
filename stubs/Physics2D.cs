// Stand-in for Unity's 2D physics on axis-aligned boxes around each object's position: bodies
// fall, are pushed out of the ground and get enter messages; rays and circles are cast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public abstract class Collider2D : Behaviour
{
    public bool isTrigger;
    internal abstract Vector2 box { get; }

    public Bounds bounds => new(transform.position, box);
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
    internal override Vector2 box => new(2 * radius, 2 * radius);
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new(1, 1);
    internal override Vector2 box => size;
}

public class CapsuleCollider2D : Collider2D
{
    public Vector2 size = new(0.5f, 1);
    internal override Vector2 box => size;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1;
}

public class Collision2D
{
    public GameObject gameObject;
}

public struct RaycastHit2D
{
    public Collider2D collider;

    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public struct LayerMask
{
    static readonly string[] names = { "Default", "groundLayer" };
    int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };

    public static int NameToLayer(string name) => Array.IndexOf(names, name);
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
}

public static class Physics2D
{
    public static Vector2 gravity = new(0, -9.81f);
    static HashSet<(Collider2D, Collider2D)> touching = new();

    static List<Collider2D> Colliders() => Engine.scene.Where(o => o.live).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

    // How far the boxes reach into each other on each axis: both above 0 when they cross, both
    // at least 0 when they touch.
    static Vector2 Overlap(Bounds a, Bounds b) => new(
        a.extents.x + b.extents.x - Math.Abs(a.center.x - b.center.x),
        a.extents.y + b.extents.y - Math.Abs(a.center.y - b.center.y));

    static bool HasBody(Collider2D c) => c.GetComponent<Rigidbody2D>() != null;

    internal static void Step()
    {
        var colliders = Colliders();
        float step = Time.fixedDeltaTime;
        foreach (var body in Engine.scene.Where(o => o.live).Select(o => o.GetComponent<Rigidbody2D>()).Where(r => r != null).ToList())
        {
            body.velocity += gravity * (body.gravityScale * step);
            Transform t = body.transform;
            t.position = new(t.position.x + body.velocity.x * step, t.position.y + body.velocity.y * step, t.position.z);
            foreach (var own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
            {
                foreach (var ground in colliders.Where(c => !c.isTrigger && !HasBody(c)))
                {
                    // Pushed out along the shorter overlap, losing that part of its velocity.
                    if (Overlap(own.bounds, ground.bounds) is not { x: > 0, y: > 0 } o)
                    {
                        continue;
                    }
                    if (o.x < o.y)
                    {
                        t.position.x += t.position.x < ground.transform.position.x ? -o.x : o.x;
                        body.velocity.x = 0;
                    }
                    else
                    {
                        t.position.y += t.position.y < ground.transform.position.y ? -o.y : o.y;
                        body.velocity.y = 0;
                    }
                }
            }
        }

        // The pairs of objects' colliders that touch, at least one with a body.
        var now = colliders.SelectMany((a, i) => colliders.Skip(i + 1).Where(b => a.gameObject != b.gameObject
            && (HasBody(a) || HasBody(b)) && Overlap(a.bounds, b.bounds) is { x: >= 0, y: >= 0 }).Select(b => (a, b))).ToHashSet();
        foreach (var (a, b) in now.Except(touching))
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a.gameObject, trigger ? b : new Collision2D { gameObject = b.gameObject });
            Send(b.gameObject, trigger ? a : new Collision2D { gameObject = a.gameObject });
        }
        touching = now;
    }

    // OnTriggerEnter2D with the other collider, or OnCollisionEnter2D with a Collision2D.
    static void Send(GameObject target, object other)
    {
        foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
        {
            if (target.live)
            {
                Engine.Call(b, other is Collision2D ? "OnCollisionEnter2D" : "OnTriggerEnter2D", other);
            }
        }
    }

    // The nearest non-trigger collider that the segment crosses, but for those holding the origin.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
    {
        Vector2 d = Scaled(direction, distance);
        Collider2D nearest = null;
        float nearestAt = float.MaxValue;
        foreach (var c in Colliders().Where(c => !c.isTrigger))
        {
            // The part of the segment, from 0 to 1, that is inside the box on both axes.
            Bounds b = c.bounds;
            float enter = 0, leave = 1;
            Clip(origin.x, d.x, b.center.x, b.extents.x, ref enter, ref leave);
            Clip(origin.y, d.y, b.center.y, b.extents.y, ref enter, ref leave);
            if (enter <= leave && enter < nearestAt && Overlap(b, new(origin, default)) is not { x: >= 0, y: >= 0 })
            {
                (nearest, nearestAt) = (c, enter);
            }
        }
        return new() { collider = nearest };
    }

    static void Clip(float start, float move, float center, float extent, ref float enter, ref float leave)
    {
        float t1 = (center - extent - start) / move, t2 = (center + extent - start) / move;
        if (move == 0)
        {
            (t1, t2) = Math.Abs(start - center) <= extent ? (0, 1) : (2, 2);
        }
        enter = Math.Max(enter, Math.Min(t1, t2));
        leave = Math.Min(leave, Math.Max(t1, t2));
    }

    // A collider on a layer in the mask that the circle's box meets on its way.
    public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
    {
        Vector2 d = Scaled(direction, distance);
        Bounds swept = new(origin + d * 0.5f, new(Math.Abs(d.x) + 2 * radius, Math.Abs(d.y) + 2 * radius, 0));
        return new() { collider = Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlap(swept, c.bounds) is { x: > 0, y: > 0 }) };
    }

    static Vector2 Scaled(Vector2 direction, float length) => direction * (length / MathF.Sqrt(direction.x * direction.x + direction.y * direction.y));
}
