// Stands in for the engine's Component, Behaviour and MonoBehaviour (lookups, messages, enabled, coroutines).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        /// <summary>
        /// Compares the raw strings with no check that the tag is defined, unlike Unity, which
        /// reports an undefined tag.
        /// </summary>
        public bool CompareTag(string t) => _gameObject.tag == t;

        /// Called once, when the component is woken (added to an active live object, or its object first activates).
        protected internal virtual void OnStandInAwake() { }
        /// Called when the component or its object is destroyed.
        protected internal virtual void OnStandInDestroy() { }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => _gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => _gameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _onEnableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null && _awoken && _gameObject.Live && _gameObject.activeInHierarchy)
                {
                    if (value) Engine.EnableBehaviour(this); else Engine.DisableBehaviour(this);
                }
            }
        }
        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy && _onEnableCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        /// <summary>
        /// Only the IEnumerator form is here; Unity also starts and stops coroutines by method
        /// name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);
        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
