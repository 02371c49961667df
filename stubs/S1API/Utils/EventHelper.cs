// Stand-in for S1API's EventHelper: adds and removes plain Actions on a game UnityEvent.
using System;
using UnityEngine.Events;

namespace S1API.Utils
{
    public static partial class EventHelper
    {
        public static void AddListener(Action listener, UnityEvent unityEvent) => unityEvent.AddListener(listener);

        public static void RemoveListener(Action listener, UnityEvent unityEvent) => unityEvent.RemoveListener(listener);
    }
}
