// Stand-in for UnityEngine.ScriptableObject: data objects made at run time.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = "";
            return instance;
        }
    }
}
