// Stand-in for Unity's UnityEngine.Events: a callback list that a test or a click can invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        // Calls the listeners in the order they were added.
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) if (call != null) call();
        }
    }
}
