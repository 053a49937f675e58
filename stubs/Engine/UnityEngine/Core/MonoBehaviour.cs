// Stand-in for UnityEngine (core): MonoBehaviour, the base of the project's scripts, with coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if ((object)m_GameObject == null || !m_GameObject.activeInHierarchy || !IsAlive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + ((object)m_GameObject != null ? m_GameObject.name : "") + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.FindMethod(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            if ((object)m_GameObject == null || !m_GameObject.activeInHierarchy) return StartCoroutine(routine);
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invokes.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
        public bool IsInvoking() => Invokes.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
