// Plain stand-in for the Unity engine, not the engine: objects, the scene's game objects and their
// components. Every GameObject made is kept in one scene list, which FindObjectsOfType searches.
// Transforms carry a position only: no rotation or scale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>
        /// Nothing is destroyed in the stand-in, so an object is present whenever it is not null.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Components of every active game object in the scene, in the order they were made.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf = true;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Scene.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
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

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            GetComponentsInChildren(false, result);
            return result.ToArray();
        }

        /// <summary>
        /// This object's components, then its children's, depth first; inactive objects only when
        /// asked for.
        /// </summary>
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, includeInactive, result);
        }

        static void Collect<T>(Transform node, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;

            result.AddRange(node.gameObject.components.OfType<T>());
            foreach (var child in node.children) Collect(child, includeInactive, result);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPosition;

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Matrix4x4 localToWorldMatrix => Matrix4x4.Translate(position);

        public Vector3 TransformPoint(Vector3 point) => position + point;

        /// <summary>
        /// Keeps the world position, as the engine does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = world;
        }
    }
}
