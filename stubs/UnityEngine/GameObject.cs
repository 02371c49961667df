// Stand-in for UnityEngine.GameObject: a real hierarchy of objects with components, active flags
// and destruction. Every live object is kept so scene searches can find it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class GameObject
    {
        internal static readonly List<GameObject> Live = new();
        internal List<Component> Components = new();
        private bool _active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transform = components.Any(type => typeof(RectTransform).IsAssignableFrom(type)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components.Where(type => !typeof(Transform).IsAssignableFrom(type))) AddComponent(type);
            Live.Add(this);
        }

        public Transform transform => (Transform)Components[0];

        public bool activeSelf => _active;

        public bool activeInHierarchy => !destroyed && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Live objects are in the active scene; destroyed objects and assets (see Resources.Register) in none.
        public Scene scene => new(destroyed || !Live.Contains(this) ? 0 : SceneManager.ActiveSceneHandle);

        /// <summary>
        /// Only a flag is set here; Unity's SetActive also runs OnEnable or OnDisable on the
        /// affected behaviours.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        internal void Attach(Component component)
        {
            component.attachedTo = this;
            Components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            // Awake runs here even when the object is inactive; Unity defers it until activation
            // and also calls OnEnable.
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            (component as MonoBehaviour)?.Awake();
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal void RemoveComponent(Component component) => Components.Remove(component);

        public T GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : class => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class =>
            Hierarchy(includeInactive).SelectMany(gameObject => gameObject.Components).OfType<T>().ToArray();

        public T GetComponentInParent<T>() where T : class
        {
            for (var current = transform; current != null; current = current.parent)
                if (current.gameObject.GetComponent<T>() is { } found) return found;
            return null;
        }

        private IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (destroyed || !includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children.ToArray())
                foreach (var gameObject in child.gameObject.Hierarchy(includeInactive)) yield return gameObject;
        }

        internal void DestroyHierarchy()
        {
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyHierarchy();
            transform.SetParent(null);
            foreach (var component in Components) component.destroyed = true;
            destroyed = true;
            Live.Remove(this);
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            // The copies get no Awake call here, unlike Unity's Instantiate, which awakens the
            // active clones.
            var copy = (GameObject)MemberwiseClone();
            copy.Pointer = NextPointer();
            // Every object in the copy gets the suffix here, while Unity adds "(Clone)" only to
            // the root of an instantiated hierarchy.
            copy.name = name + "(Clone)";
            copy.Components = new List<Component>();
            map[this] = copy;
            foreach (var component in Components)
            {
                var clone = component.CloneComponent();
                map[component] = clone;
                copy.Attach(clone);
            }
            Live.Add(copy);
            foreach (var child in transform.Children.ToArray())
                child.gameObject.CloneHierarchy(map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public partial class Component
    {
        internal GameObject attachedTo;

        // A component made without AddComponent gets a game object of its own on first use.
        public GameObject gameObject
        {
            get
            {
                // In Unity a component made with new is attached to no game object; here one is
                // created for it.
                if (attachedTo == null) new GameObject(GetType().Name).Attach(this);
                return attachedTo;
            }
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();

        internal Component CloneComponent()
        {
            var clone = (Component)MemberwiseClone();
            clone.Pointer = NextPointer();
            clone.attachedTo = null;
            (clone as Transform)?.ResetHierarchy();
            return clone;
        }
    }

    public partial class Behaviour
    {
        public bool enabled { get; set; } = true;
    }

    public partial class MonoBehaviour
    {
        // Called when the component is added to its game object.
        protected internal virtual void Awake() { }
    }
}
