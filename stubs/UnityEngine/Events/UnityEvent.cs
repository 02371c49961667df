// Stand-in for UnityEngine.Events.UnityEvent: keeps its listeners and calls them on Invoke.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public partial class UnityEvent
    {
        private readonly List<Action> _listeners = new();

        public int ListenerCount => _listeners.Count;

        /// <summary>
        /// Listeners are System.Action here, whereas Unity's AddListener takes UnityAction
        /// delegates.
        /// </summary>
        public void AddListener(Action call) => _listeners.Add(call);

        public void RemoveListener(Action call) => _listeners.Remove(call);

        public void Invoke() { foreach (var listener in _listeners.ToList()) listener(); }
    }

    public partial class UnityEvent<T>
    {
        private readonly List<Action<T>> _listeners = new();

        public void AddListener(Action<T> call) => _listeners.Add(call);

        public void RemoveListener(Action<T> call) => _listeners.Remove(call);

        public void Invoke(T value) { foreach (var listener in _listeners.ToList()) listener(value); }
    }
}
