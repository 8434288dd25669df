// Stand-in for the Unity engine: scene objects, components, the frame loop, input and scene loads,
// with only the members that src/ and host/ call. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones a GameObject with all its components (fields copied) into the scene; given a
        /// component, returns the clone's component in the same place.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.components.Clear();
            foreach (Component component in source.components)
                clone.Add((Component)component.MemberwiseClone());
            clone.SetActive(source.activeSelf);
            return original is Component part ? (T)(Object)clone.components[source.components.IndexOf(part)] : clone as T;
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            T clone = Instantiate(original);
            (clone as GameObject ?? (clone as Component).gameObject).transform.parent = parent;
            return clone;
        }

        /// <summary>The object and its children leave the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.destroyed.Add((GameObject)obj);
        }

        /// <summary>The components of this type on the scene's active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        /// <summary>An object made while no scene is loaded is an asset (a prefab): it stays out of every scene.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(new Transform());
            foreach (Type type in components)
                Add((Component)Activator.CreateInstance(type));
            if (SceneManager.GetActiveScene().name != null)
                scene.Add(this);
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Transform transform => GetComponent<Transform>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        internal bool IsUnder(GameObject ancestor) => this == ancestor || transform.parent != null && transform.parent.gameObject.IsUnder(ancestor);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        public Transform parent;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // The scripts' Start, Update and OnMouseDown are private: the engine calls them by name.
        internal void Call(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>The engine's frame loop, run by the host.</summary>
    public static class PlayerLoop
    {
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static bool inFrame;

        /// <summary>One frame: Start for behaviours that have not started, then Update for the started ones.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            inFrame = true;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started))
                behaviour.Call("Update");
            inFrame = false;
            Input.down.Clear();
            GameObject.scene.RemoveAll(o => destroyed.Any(o.IsUnder));
            destroyed.Clear();
            SceneManager.LoadPending();
        }

        /// <summary>A mouse click on an active object: its components' OnMouseDown runs.</summary>
        public static void Click(GameObject target)
        {
            if (target.activeInHierarchy)
                foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
                    behaviour.Call("OnMouseDown");
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host presses a key: GetKeyDown sees it during the next frame.</summary>
        public static void Press(KeyCode key)
        {
            down.Add(key);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Application
    {
        public static bool hasQuit;

        public static void Quit()
        {
            hasQuit = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>How each scene is built, registered by the host.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active;
        static string pending;

        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the frame, or at once when called between frames.</summary>
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            if (!PlayerLoop.inFrame)
                LoadPending();
        }

        internal static void LoadPending()
        {
            if (pending == null)
                return;
            GameObject.scene.Clear();
            active.name = pending;
            pending = null;
            scenes[active.name]();
        }
    }
}
