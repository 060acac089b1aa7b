// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject (engine not available here).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Component forwards transform, tag, component lookups and messages to its GameObject, so
    /// these need one. name falls back to Object's own when there is no GameObject.
    /// Behaviour.enabled reports each real change to EngineHost.UpdateComp. MonoBehaviour hands
    /// coroutines and Invoke calls to EngineHost, which runs them. ScriptableObject.CreateInstance
    /// sends Awake, then OnEnable, before returning.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledSent, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public override string name { get { return go is null ? base.name : go.name; } set { if (go is null) base.name = value; else go.name = value; } }
        internal override bool IsAsset { get { return !(go is null) && go.asset; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go.CompareTag(tag); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { go.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set { if (en == value) return; en = value; if (!(go is null)) EngineHost.UpdateComp(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var ms = EngineHost.Methods(GetType(), methodName);
            if (ms == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineHost.StartRoutine(this, ms[0].Invoke(this, null) as IEnumerator, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { EngineHost.Stop(this, r => r.root == routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.Stop(this, r => r == routine); }
        public void StopCoroutine(string methodName) { EngineHost.Stop(this, r => r.nm == methodName); }
        public void StopAllCoroutines() { EngineHost.Stop(this, null); }

        public void Invoke(string methodName, float time) { EngineHost.Invokes.Add(new EngineHost.Call { mb = this, nm = methodName, due = Time.t + time }); }
        public void CancelInvoke() { EngineHost.Invokes.RemoveAll(c => c.mb == this); }
        public void CancelInvoke(string methodName) { EngineHost.Invokes.RemoveAll(c => c.mb == this && c.nm == methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.Invokes.Exists(c => c.mb == this && c.nm == methodName); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var s = (ScriptableObject)New(type);
            EngineHost.Send(s, "Awake");
            EngineHost.Send(s, "OnEnable");
            return s;
        }
    }
}
