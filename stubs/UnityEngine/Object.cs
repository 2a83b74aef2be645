// Stands in for Unity's objects: Object, GameObject, Component, Transform, MonoBehaviour, and the frame loop (Engine).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // False for null and for a destroyed object.
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        // Clones the whole prefab hierarchy with its components and places it.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Clone(null);
            copy.transform.localPosition = position;
            return copy;
        }

        // The object goes at the end of the frame.
        public static void Destroy(Object obj) => Engine.pending.Add((GameObject)obj);

        public static void DestroyImmediate(Object obj) => ((GameObject)obj).Remove();
    }

    public class GameObject : Object
    {
        // Every object of the scene, in the order it was made; a prefab is taken out of it.
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        // An active object; "a/b" is an object b whose parent is named a.
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            return scene.FirstOrDefault(obj => obj.activeInHierarchy && obj.IsAt(names));
        }

        bool IsAt(string[] names)
        {
            Transform at = transform;
            for (int k = names.Length - 1; k >= 0; k--, at = at.parent)
            {
                if (at == null || at.name != names[k])
                {
                    return false;
                }
            }
            return true;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The object's own components first, then those of its active children, depth first.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!active)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform)
            {
                child.gameObject.Collect(found);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { active = active };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }

        // Takes the object and its children out of the scene: a prefab, or a destroyed object.
        internal void Unlist(bool destroy)
        {
            scene.Remove(this);
            destroyed = destroy;
            foreach (Transform child in transform)
            {
                child.gameObject.Unlist(destroy);
            }
        }

        internal void Remove()
        {
            transform.parent = null;
            Unlist(true);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal Component Copy() => (Component)MemberwiseClone();
    }

    // Positions in two dimensions: z is carried but not used.
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position => parentTransform == null
            ? localPosition
            : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        // Setting it keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                if (value == null)
                {
                    localPosition = world;
                    return;
                }
                value.children.Add(this);
                Vector3 origin = value.position, scale = value.lossyScale;
                localPosition = new Vector3((world.x - origin.x) / scale.x, (world.y - origin.y) / scale.y);
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    // The host's part: one scene at a time, and its frames.
    public static class Engine
    {
        internal static readonly List<GameObject> pending = new List<GameObject>();

        // Forgets the scene, so that the objects made next are a new one.
        public static void NewScene() => GameObject.scene.Clear();

        // Calls Update on each active MonoBehaviour, then ends the frame: pending Destroys happen.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.BeginFrame();
            foreach (GameObject obj in GameObject.scene.ToList().Where(obj => obj.activeInHierarchy))
            {
                foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                {
                    behaviour.Call("Update");
                }
            }
            pending.ForEach(obj => obj.Remove());
            pending.Clear();
            Input.EndFrame();
        }
    }
}
