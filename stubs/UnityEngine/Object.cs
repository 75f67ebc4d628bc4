// Stands in for the Unity engine: objects, components and transforms, just the members that src/,
// the start and the tests call. No renderer: what a screen would show is kept in fields.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // A destroyed object equals null and is false in `if (obj)`, as in the engine.
        internal bool gone;
        internal virtual bool destroyed => gone;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Uses the short type name, unlike Unity, which prints the full name, as in
        /// "UnityEngine.GameObject".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, Quaternion.identity);

        // Copies the object with its components' fields; the copy is in the scene and is woken.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // rotation is ignored here and children are not copied, unlike Unity, which applies
            // the rotation and copies the whole hierarchy.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.position = position;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components)
            {
                var component = (Component)c.MemberwiseClone();
                component.gameObject = copy;
                copy.components.Add(component);
            }
            Engine.Wake(copy);
            return copy;
        }

        // The object goes at the end of the frame.
        public static void Destroy(GameObject obj) => Engine.destroying.Add(obj);

        /// <summary>
        /// The mesh is gone at once here, unlike Unity, which destroys it at the end of the frame.
        /// </summary>
        public static void Destroy(Mesh mesh) => mesh.gone = true;

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.Active().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        public readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal bool kept, prefab;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeInHierarchy =>
            activeSelf && !gone && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool destroyed => gameObject.destroyed;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        // Stands for the rotation: the direction that LookAt turns the object to.
        public Vector3 forward = new Vector3(0, 0, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void LookAt(Vector3 target) => forward = (target - position).normalized;
    }
}
