// Stand-in for the Unity engine (not Unity's code): the scene objects and components that src/ calls,
// with the plain physics the dice need. stubs/Player.cs builds the scene and runs the frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// Takes effect at once: a destroyed GameObject leaves the scene, a destroyed component its object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.Remove(true);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>
        /// Copies the object with its children and components into the scene, then runs Awake on its scripts.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Copy(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (MonoBehaviour script in copy.Scripts().ToList())
            {
                script.Call("Awake");
            }
            return copy;
        }

        /// <summary>
        /// There is only one scene, so every object already stays.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every object of the scene, children included; a prefab is taken out of it.
        /// </summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(System.Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Calls the method of that name on every script of this object and of its children.
        /// </summary>
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (MonoBehaviour script in Scripts().ToList())
            {
                script.Call(methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(g => g.activeSelf && g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return scene.Where(g => g.activeSelf && g.tag == tag).ToArray();
        }

        internal IEnumerable<MonoBehaviour> Scripts()
        {
            return components.OfType<MonoBehaviour>().Concat(transform.children.SelectMany(t => t.gameObject.Scripts()));
        }

        /// <summary>
        /// Takes this object and its children out of the scene: destroyed, or kept aside as a prefab.
        /// </summary>
        internal void Remove(bool destroy)
        {
            scene.Remove(this);
            destroyed = destroy;
            foreach (Component c in components)
            {
                c.destroyed = destroy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Remove(destroy);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.tag = tag;
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component k = c.Clone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs an engine message (Awake, Update, OnGUI, ...) when the script has it, whatever its access.
        /// </summary>
        internal void Call(string method, object value = null)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 localEulerAngles
        {
            get { return (parent == null ? rotation : Quaternion.Inverse(parent.rotation) * rotation).eulerAngles; }
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    /// <summary>
    /// Plain physics without gravity: a push slides and turns the body, friction slows it, and once it
    /// stops it lies flat on a face and its scripts get OnTriggerEnter.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1;
        internal Vector3 velocity;
        /// <summary>
        /// Degrees a second about a world axis.
        /// </summary>
        internal Vector3 spin;
        internal bool awake;

        /// <summary>
        /// One 0.02 s step of the force. The body also rolls over about the horizontal axis across the
        /// push, as a cube of side 1 does.
        /// </summary>
        public void AddForce(float x, float y, float z)
        {
            Vector3 dv = new Vector3(x, y, z) * (0.02f / mass);
            velocity = velocity + dv;
            spin = spin + new Vector3(dv.z, 0, -dv.x) * (float)(180 / System.Math.PI / 0.5);
            awake = true;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode)
        {
            spin = spin + new Vector3(x, y, z) * ((mode == ForceMode.Impulse ? 1 : 0.02f) / mass);
            awake = true;
        }

        internal void Step(float dt)
        {
            if (!awake || dt <= 0)
            {
                return;
            }
            if (velocity.magnitude < 0.1f || spin.magnitude < 5)
            {
                awake = false;
                velocity = new Vector3();
                spin = new Vector3();
                Vector3 e = transform.rotation.eulerAngles;
                transform.rotation = Quaternion.Euler(Flat(e.x), Flat(e.y), Flat(e.z));
                foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    script.Call("OnTriggerEnter", GetComponent<Collider>());
                }
                return;
            }
            transform.position = transform.position + velocity * dt;
            transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt, spin) * transform.rotation;
            velocity = velocity * (1 - 5 * dt);
            spin = spin * (1 - 5 * dt);
        }

        static float Flat(float angle)
        {
            return (float)System.Math.Round(angle / 90) * 90;
        }
    }

    public class Collider : Component
    {
    }

    public class Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        private Material own;
        private Renderer owner;

        /// <summary>
        /// Each renderer, a copied one too, gets its own material on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (owner != this)
                {
                    own = new Material { color = own == null ? new Color(1, 1, 1) : own.color };
                    owner = this;
                }
                return own;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            System.Console.WriteLine("sound: " + clip.name);
        }
    }
}
