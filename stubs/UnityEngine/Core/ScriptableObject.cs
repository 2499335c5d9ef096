// Stand-in for UnityEngine (Unity engine): ScriptableObject, a data asset with Awake/OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool m_Awoken;

        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.AwakeScriptable(so);
            return so;
        }
    }
}
