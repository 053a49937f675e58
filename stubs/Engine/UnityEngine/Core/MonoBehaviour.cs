// Stand-in for UnityEngine (core): MonoBehaviour, the base of the project's scripts, with coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if ((object)m_GameObject == null || !m_GameObject.activeInHierarchy || !IsAlive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + ((object)m_GameObject != null ? m_GameObject.name : "") + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
