// Plain stand-in for the game engine, not the engine itself: the members that src/ calls and what
// the engine's part (the tests and the example) needs to build a scene and run it. No physics,
// rendering, navigation or animation playback; the caller sends Start, Update and FixedUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Copies a GameObject with a copy of each of its components.</summary>
        public static Object Instantiate(Object original)
        {
            // Children are not copied and no Awake or OnEnable runs, unlike Unity, which clones
            // the whole hierarchy; the component copies here are shallow member-wise clones.
            GameObject source = (GameObject) original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.transform.position = source.transform.position;
            copy.transform.eulerAngles = source.transform.eulerAngles;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component) component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        /// <summary>A component leaves its GameObject and its OnDestroy runs; a GameObject leaves the live objects.</summary>
        public static void Destroy(Object obj)
        {
            // Removal happens at once here, whereas Unity destroys at the end of the frame;
            // destroying a GameObject here runs no OnDestroy on its components, unlike Unity.
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                GameObject.Run(component, "OnDestroy");
            }
            else
                GameObject.live.Remove((GameObject) obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>The objects of the scene, in the order they were made.</summary>
        public static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Runs the message on each component that has it, as the engine's loop does.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
                Run(component, methodName);
        }

        internal static void Run(Component component, string methodName)
        {
            // An object with no component that has the method gets nothing and no warning, whereas
            // Unity's SendMessage by default logs an error.
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, whereas Unity throws.
            return live.FirstOrDefault(g => g.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        /// <summary>
        /// Every position is a world position and a child does not move with its parent, unlike
        /// Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform FindChild(string childName)
        {
            return children.FirstOrDefault(c => c.gameObject.name == childName);
        }

        /// <summary>Turns +z toward the point.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            float horizontal = (float) Math.Sqrt(d.x * d.x + d.z * d.z);
            eulerAngles = new Vector3(-(float) (Math.Atan2(d.y, horizontal) * 180 / Math.PI), (float) (Math.Atan2(d.x, d.z) * 180 / Math.PI), 0f);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 0f ? this * (1f / m) : new Vector3(); } }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        public override string ToString() { return FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})"); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;
    }

    public class MeshRenderer : Behaviour { }

    public static class Time
    {
        /// <summary>Set by the engine's part before each frame.</summary>
        public static float deltaTime;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// max is never returned here, whereas Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float) generator.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int) Math.Round(f); }
    }

    public static class Resources
    {
        /// <summary>The prefabs are art and not here: a blank placeholder named by the path, not in the scene.</summary>
        public static Object Load(string path)
        {
            GameObject placeholder = new GameObject(path);
            GameObject.live.Remove(placeholder);
            return placeholder;
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}
