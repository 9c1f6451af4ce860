// Stand-in for the Unity engine: only the members that src/ calls, and a frame loop (Engine) that example/ drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class SerializeField : Attribute { }

public static class Engine {
  public static List<Transform> roots = new();

  public static IEnumerable<GameObject> Active(IEnumerable<Transform> ts) =>
    ts.ToList().Where(t => t.gameObject.activeSelf).SelectMany(t => Active(t.children).Prepend(t.gameObject));

  public static List<Component> Components() => Active(roots).SelectMany(o => o.components).ToList();

  public static void Call(Component c, string method, params object[] args) {
    try { c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(c, args); }
    catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
  }

  public static void Frame() {
    var cs = Components();
    var fresh = cs.Where(c => !c.seen).ToList();
    foreach (var c in fresh) { c.seen = true; Call(c, "Awake"); }
    // Update and FixedUpdate run once each per frame, in that order, whereas Unity runs
    // FixedUpdate on its own fixed step, before Update.
    foreach (var m in new[] { "Start", "Update", "FixedUpdate" })
      foreach (var c in m == "Start" ? fresh : cs) if (!c.dead) Call(c, m);
    foreach (var c in cs) if (!c.dead) c.Step();
  }
}

public class Object {
  internal bool dead;
  public virtual string name { get; set; }

  public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
  public static bool operator !=(Object a, Object b) => !(a == b);

  /// <summary>
  /// Destruction takes effect at once, whereas Unity delays it to the end of the frame.
  /// </summary>
  public static void Destroy(Object o) {
    if (o is Component c) { c.dead = true; c.gameObject.components.Remove(c); return; }
    var t = ((GameObject)o).transform;
    (t.parent is null ? Engine.roots : t.parent.children).Remove(t);
    foreach (var g in Engine.Active(new[] { t })) {
      g.dead = true;
      g.components.ForEach(c => c.dead = true);
    }
  }

  /// <summary>
  /// The prefab's build function makes a new object instead of cloning original as Unity does, so
  /// an object without build throws here.
  /// </summary>
  public static GameObject Instantiate(GameObject original) => original.build();
}

public class GameObject : Object {
  public string tag = "Untagged";
  public bool activeSelf = true;
  public Transform transform;
  public List<Component> components = new();
  public Func<GameObject> build;

  public GameObject(string name, Transform parent = null) {
    this.name = name;
    transform = AddComponent<Transform>();
    transform.parent = parent;
    (parent is null ? Engine.roots : parent.children).Add(transform);
  }

  // "/A/B" from a root, "A/B" anywhere, "A" by name.
  public static GameObject Find(string path) => Engine.Active(Engine.roots).FirstOrDefault(o => {
    var t = o.transform;
    foreach (var s in path.TrimStart('/').Split('/').Reverse()) {
      if (t is null || t.name != s) return false;
      t = t.parent;
    }
    return path[0] != '/' || t is null;
  });

  /// <summary>
  /// Only the flag changes, unlike Unity, which also calls OnEnable or OnDisable on the object's
  /// scripts.
  /// </summary>
  public void SetActive(bool value) => activeSelf = value;
  public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
  public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
  public Component AddComponent(Type type) {
    var c = (Component)Activator.CreateInstance(type);
    c.gameObject = this;
    components.Add(c);
    return c;
  }
}

public class Component : Object {
  public GameObject gameObject;
  internal bool seen;
  public Transform transform => gameObject.transform;
  public string tag => gameObject.tag;
  public override string name { get => gameObject.name; set => gameObject.name = value; }
  public T GetComponent<T>() => gameObject.GetComponent<T>();
  internal virtual void Step() { }
}

public class MonoBehaviour : Component {
  public static void print(object message) => Console.WriteLine(message);
}

public class Transform : Component {
  public Vector3 position;
  public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
  public Transform parent;
  public List<Transform> children = new();

  public Quaternion rotation => parent is null ? localRotation : parent.rotation * localRotation;
  public Vector3 forward {
    get => rotation * new Vector3(0, 0, 1);
    set => localRotation = Quaternion.LookRotation(value); // a child is turned as if its parent were not
  }
  public Vector3 right => rotation * new Vector3(1, 0, 0);

  public Transform Find(string path) => path.Split('/').Aggregate(this, (t, s) => t?.children.Find(c => c.name == s));
  public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);
  public void LookAt(Transform target) => forward = target.position - position;
}

public struct Vector3 {
  public float x, y, z;
  public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  public static Vector3 up => new(0, 1, 0);
  public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
  public void Normalize() => this = magnitude > 1E-05f ? this * (1 / magnitude) : default;
  public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
  public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
  public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
  public static Vector3 operator -(Vector3 a) => a * -1;
  public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
  public static Vector3 operator *(float f, Vector3 a) => a * f;
  public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion {
  N.Quaternion q;
  public static Quaternion Euler(float x, float y, float z) =>
    new() { q = N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };
  public static Quaternion LookRotation(Vector3 f) =>
    Euler(MathF.Atan2(-f.y, MathF.Sqrt(f.x * f.x + f.z * f.z)) / Mathf.Deg2Rad, MathF.Atan2(f.x, f.z) / Mathf.Deg2Rad, 0);
  public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };
  public static Vector3 operator *(Quaternion r, Vector3 v) {
    var w = N.Vector3.Transform(new(v.x, v.y, v.z), r.q);
    return new(w.X, w.Y, w.Z);
  }
}

public record struct Color(float r, float g, float b);

public static class Mathf {
  public const float Infinity = float.PositiveInfinity, Deg2Rad = MathF.PI / 180;
  public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
  public static float Clamp01(float value) => Clamp(value, 0, 1);
}

public static class Random {
  static System.Random generator = new();
  public static float Range(float min, float max) => min + value * (max - min);
  public static int Range(int min, int max) => generator.Next(min, max);
  public static float value => generator.NextSingle();
}

/// <summary>
/// Every frame lasts 0.02 seconds here, while Unity measures deltaTime for each frame.
/// </summary>
public static class Time { public static float deltaTime = 0.02f; }

public enum KeyCode { Space }

public static class Input {
  public static Dictionary<string, float> axes = new();
  public static HashSet<KeyCode> keys = new();
  public static HashSet<int> buttonsDown = new();
  public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
  public static bool GetKey(KeyCode key) => keys.Contains(key);
  public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
}

public static class Application {
  public static bool quitCalled;
  public static void Quit() => quitCalled = true;
}

public static class Physics {
  public static Collider[] OverlapSphere(Vector3 position, float radius) => Engine.Components().OfType<Collider>()
    .Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();
}

public class Collider : Component { public float radius = 0.5f; }

public class Collision { public GameObject gameObject; }

// The floor is y = 0; a controller already below it stays below.
public class CharacterController : Collider {
  public bool isGrounded;
  public void Move(Vector3 motion) {
    bool above = transform.position.y >= 0;
    transform.position += motion;
    isGrounded = above && transform.position.y <= 0;
    if (isGrounded) transform.position.y = 0;
  }
}

public class Rigidbody : Component {
  public bool useGravity = true;
  public float drag;
  public Vector3 velocity;
  List<Collider> touching = new();

  public void MovePosition(Vector3 position) => transform.position = position;
  public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;

  internal override void Step() {
    if (useGravity) velocity.y -= 9.81f * Time.deltaTime;
    velocity *= Mathf.Clamp01(1 - drag * Time.deltaTime);
    transform.position += velocity * Time.deltaTime;
    if (transform.position.y < 0) transform.position.y = velocity.y = 0;
    var now = Physics.OverlapSphere(transform.position, GetComponent<Collider>().radius).Where(c => c.gameObject != gameObject).ToList();
    foreach (var c in now.Except(touching))
      foreach (var script in gameObject.components.ToList()) Engine.Call(script, "OnCollisionEnter", new Collision { gameObject = c.gameObject });
    touching = now;
  }
}

public class Material {
  public Color color;
  /// <summary>
  /// The property name is ignored and one color kept, unlike Unity, which sets the named shader
  /// property.
  /// </summary>
  public void SetColor(string name, Color value) => color = value;
}
public class Renderer : Component { public Material material = new(); }
public class Camera : Component { }
public class AudioListener : Component { }
public class Animator : Component {
  public string state;
  public void Play(string stateName) => state = stateName;
}
public class ParticleSystem : Component {
  public bool isPlaying;
  public void Play() => isPlaying = true;
}
