// A stand-in for the Unity engine, not the engine: it holds only what the car scripts in src/ call and
// what the start in example/ needs to build a scene and run frames. There is no physics simulation,
// rendering, sound or asset loading: what Unity's physics would compute (velocity, wheel rpm, ground
// hits) is a plain value that the host part sets, and the scene's colliders are a flat ground at y = 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        /// <summary>
        /// Unity's bool conversion is also false for an object that has been destroyed; in this
        /// stub it is false only for null.
        /// </summary>
        public static implicit operator bool(Object exists) => exists is not null;

        // The clone is a new GameObject placed there; the host part sees it in Engine.Clones.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            // Unity copies the original with all its components; this stub ignores the original
            // and makes an empty GameObject with only a Transform.
            var clone = new GameObject();
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Clones.Add(clone);
            return clone;
        }
    }

    public class GameObject : Object {
        readonly List<Component> components = new List<Component>();
        public GameObject() { AddComponent<Transform>(); }
        public Transform transform => GetComponent<Transform>();
        public Renderer renderer => GetComponent<Renderer>();
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Behaviours.Add(behaviour);
            return component;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
        public AudioSource audio => gameObject.GetComponent<AudioSource>();
    }

    public class MonoBehaviour : Component {
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 up => rotation * new Vector3(0, 1, 0);
        public Vector3 TransformPoint(Vector3 position) => this.position + rotation * position;
    }

    public class Rigidbody : Component {
        /// <summary>
        /// In Unity the physics step changes velocity each frame; in this stub it holds whatever
        /// was last assigned.
        /// </summary>
        public Vector3 velocity, centerOfMass;
        public float drag;
    }

    public class WheelCollider : Component {
        public float rpm, brakeTorque, motorTorque, steerAngle, suspensionDistance, radius;
        public Vector3 center;
        public JointSpring suspensionSpring;
        public WheelFrictionCurve sidewaysFriction;
        public WheelHit groundHit; // what the physics would find under the wheel, set by the host part

        /// <summary>
        /// Unity returns false and no hit while the wheel is off the ground; this stub always
        /// returns true with the preset hit.
        /// </summary>
        public bool GetGroundHit(out WheelHit hit) {
            hit = groundHit;
            return true;
        }
    }

    public class Renderer : Component {
        public Material material = new Material();
    }

    public class Material : Object {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public class AudioSource : Component {
        public float volume = 1, pitch = 1;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class ParticleSystem : Component {
        public float startSize;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct JointSpring { public float spring; }
    public struct WheelFrictionCurve { public float extremumValue; }
    public struct WheelHit { public Vector3 point; public float sidewaysSlip; }
    public struct RaycastHit { public Vector3 point; }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Rotates about z, then x, then y, as Unity does.
        public static Quaternion Euler(float x, float y, float z) => About(0, 1, 0, y) * About(1, 0, 0, x) * About(0, 0, 1, z);

        static Quaternion About(float x, float y, float z, float degrees) {
            float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }

        public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###}, {w:0.###})";
    }

    public enum KeyCode { Space = 32 }

    public static class Mathf {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Physics {
        /// <summary>
        /// Unity casts against the scene's colliders; this stub only intersects the plane y = 0, so
        /// a ray starting at height 2 straight down lands at distance 2.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            Vector3 unit = direction * (1 / direction.magnitude);
            float distance = -origin.y / unit.y;
            hitInfo = new RaycastHit { point = origin + unit * distance };
            return distance >= 0 && distance <= maxDistance;
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input {
        internal static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>(); // set by the host part
        public static float GetAxis(string axisName) => Axes.GetValueOrDefault(axisName);
        public static bool GetKeyDown(string name) => held.Contains(name) && !before.Contains(name);
        public static bool GetKeyUp(string name) => before.Contains(name) && !held.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());
        public static bool GetKeyUp(KeyCode key) => GetKeyUp(key.ToString().ToLowerInvariant());
    }

    // The host part's side: the frame loop that the Unity player runs for a loaded scene.
    public static class Engine {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<(IEnumerator routine, float at)> waiting = new List<(IEnumerator, float)>();
        public static readonly List<GameObject> Clones = new List<GameObject>();

        // Drops the scene that ran before, as loading a new scene does.
        public static void NewScene() {
            Behaviours.Clear(); started.Clear(); waiting.Clear(); Clones.Clear();
            Time.time = 0;
            Input.held.Clear(); Input.before.Clear(); Input.Axes.Clear();
        }

        // One frame: the keys are those held during it, by name ("w", "space").
        public static void Frame(float deltaTime, IEnumerable<string> keys) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.before = Input.held;
            Input.held = new HashSet<string>(keys);
            // Unity also calls Awake, OnEnable, FixedUpdate and LateUpdate; this frame loop looks
            // up and calls only Start and Update.
            foreach (MonoBehaviour behaviour in Behaviours.ToList())
                if (started.Add(behaviour)) Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in Behaviours.ToList()) Call(behaviour, "Update");
            foreach (var due in waiting.Where(w => w.at <= Time.time).ToList()) {
                waiting.Remove(due);
                Run(due.routine);
            }
        }

        static void Call(MonoBehaviour behaviour, string name) => behaviour.GetType()
            .GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

        // Runs a coroutine to its next yield and keeps it until its WaitForSeconds has run out.
        internal static void Run(IEnumerator routine) {
            if (routine.MoveNext()) waiting.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }
}
