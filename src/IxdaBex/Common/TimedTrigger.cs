/*
 * Triggers the assigned Action every m_seconds while enabled, through a coroutine that starts a
 * fresh copy of itself after each call; Action is the abstract base for what gets triggered.
 */
using System.Collections;
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Transform/Timed Trigger")]
    public class TimedTrigger : MonoBehaviour
    {
        public Action m_action;
        public float m_seconds;

        void OnEnable()
        {
            // Deactivating stops the chain; it starts again, from a full period, when reactivated.
            StopAllCoroutines();
            StartCoroutine(triggerAction());
        }

        IEnumerator triggerAction()
        {
            yield return new WaitForSeconds(m_seconds);
            m_action.Trigger();
            // The chain is restarted rather than looped, and the stop in OnEnable keeps only one
            // chain running.
            StartCoroutine(triggerAction());
        }
    }

    public abstract class Action : MonoBehaviour
    {
        public abstract void Trigger();
    }
}
