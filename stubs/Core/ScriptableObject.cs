// Stands in for the engine's ScriptableObject: data assets made by CreateInstance, woken with Awake and OnEnable.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Engine.CreateAsset(typeof(T), null);
    }
}
