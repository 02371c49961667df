// Stand-in for UnityEngine.Object: names, instance ids, Unity's rule that a destroyed object equals
// null, Destroy, Instantiate of a whole hierarchy, and scene searches over the live objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;

        public string name { get; set; } = "";

        public int GetInstanceID() => (int)Pointer;

        /// <summary>
        /// Reference equality only, unlike Unity's Equals, where a destroyed object also equals
        /// null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        private static bool IsNull(Object value) => value is null || value.destroyed;

        public static bool operator ==(Object left, Object right)
        {
            if (IsNull(left)) return IsNull(right);
            return !IsNull(right) && ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right) => !(left == right);

        private static readonly List<Object> Pending = new();

        // As in Unity, the object goes at the end of the frame.
        public static void Destroy(Object target)
        {
            if (!IsNull(target)) Pending.Add(target);
        }

        /// <summary>
        /// No OnDestroy callback runs here, whereas Unity calls it on each MonoBehaviour it
        /// destroys.
        /// </summary>
        internal static void DestroyPending()
        {
            var pending = Pending.ToArray();
            Pending.Clear();
            foreach (var target in pending) DestroyImmediate(target);
        }

        public static void DestroyImmediate(Object target)
        {
            if (IsNull(target)) return;
            switch (target)
            {
                case GameObject gameObject: gameObject.DestroyHierarchy(); break;
                // A Transform is removed here like any component, while Unity refuses to destroy a
                // Transform and logs an error.
                case Component component: component.gameObject.RemoveComponent(component); component.destroyed = true; break;
                default: target.destroyed = true; break;
            }
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is Component component ? component.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var copy = source.CloneHierarchy(map);
            foreach (var clone in map.Values.OfType<Component>()) RemapFields(clone, map);
            copy.transform.SetParent(parent, false);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        // A copied component keeps references into its own hierarchy pointing at the copies.
        private static void RemapFields(object clone, Dictionary<Object, Object> map)
        {
            for (var type = clone.GetType(); type != null && type != typeof(Object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(clone) is Object value && map.TryGetValue(value, out var mapped))
                        field.SetValue(clone, mapped);
        }

        public static T[] FindObjectsOfType<T>() where T : class =>
            GameObject.Live.Where(gameObject => gameObject.activeInHierarchy)
                .SelectMany(gameObject => gameObject.Components).OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : class => FindObjectsOfType<T>().FirstOrDefault();
    }
}
