// Stand-in for UnityEngine.MonoBehaviour (script base: coroutines; messages reach it through Engine).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here, while Unity throws a NullReferenceException instead.
            if (routine == null)
                return null;
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            foreach (MethodInfo m in Engine.FindMethods(GetType(), methodName))
                if (m.GetParameters().Length == 0)
                    return StartCoroutine((IEnumerator)m.Invoke(this, null));
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
