// Stand-in for UnityEngine.ScriptableObject (data asset made with CreateInstance; Awake and OnEnable run on creation).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T asset = (T)System.Activator.CreateInstance(typeof(T), true);
            FillSerializedDefaults(asset);
            Engine.Send(asset, "Awake");
            Engine.Send(asset, "OnEnable");
            return asset;
        }
    }
}
