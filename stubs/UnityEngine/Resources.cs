// Stand-in for UnityEngine.Resources: assets that a run registers by path, and searches that also reach inactive scene objects and those assets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        // Assets by path, as Load finds them. A run fills this (or calls Register).
        public static readonly Dictionary<string, Object> Assets = new();

        // Registers an asset under a path. A game object becomes an asset: it and its children leave
        // the scene, so scene searches no longer find them, while Instantiate still copies them into it.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject gameObject) LeaveScene(gameObject);
            Assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object =>
            path != null && Assets.TryGetValue(path, out var asset) && asset is T found && found != null ? found : null;

        public static T[] FindObjectsOfTypeAll<T>() where T : class
        {
            var scene = GameObject.Live.SelectMany(gameObject => gameObject.Components);
            var assets = Assets.Values.Where(asset => asset != null).SelectMany(AssetObjects);
            return scene.Concat(assets).OfType<T>().Distinct().ToArray();
        }

        private static IEnumerable<object> AssetObjects(Object asset)
        {
            if (asset is not GameObject gameObject) return new object[] { asset };
            return gameObject.GetComponentsInChildren<Component>(true).Cast<object>().Prepend(gameObject);
        }

        private static void LeaveScene(GameObject gameObject)
        {
            GameObject.Live.Remove(gameObject);
            foreach (var child in gameObject.transform.Children) LeaveScene(child.gameObject);
        }
    }
}
