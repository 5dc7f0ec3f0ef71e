using System;
using UnityEngine;

namespace View.NavigationHelpers
{
    /// <summary>
    /// Drives the object's NavMeshAgent to a destination and reports the arrival once through the
    /// callback given to NavigateTo (true). OnUpdate is called every frame while moving. A new
    /// NavigateTo replaces the pending callback without calling it; StopMovement halts the agent and
    /// calls the pending callback with false only when asked to.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Navigation Helpers/Navigation Controller")]
    public class NavigationController : MonoBehaviour
    {
        [NonSerialized]
        public Action OnUpdate;

        NavMeshAgent agent;
        Action<bool> onComplete;

        /// <summary>
        /// True from NavigateTo until the arrival or a stop.
        /// </summary>
        public bool isMoving { get; private set; }

        public Vector3 destination { get; private set; }

        public int priorityDelta { get; private set; }

        void Awake()
        {
            agent = GetComponent<NavMeshAgent>();
        }

        public void NavigateTo(Vector3 destination, float speed, int priorityDelta, Action<bool> onComplete)
        {
            if (agent == null)
            {
                agent = GetComponent<NavMeshAgent>();
            }
            this.destination = destination;
            this.priorityDelta = priorityDelta;
            if (agent == null || !agent.enabled)
            {
                Debug.LogWarningFormat("{0}: NavigationController has no enabled NavMeshAgent, cannot move.", name);
                isMoving = false;
                this.onComplete = null;
                if (onComplete != null)
                {
                    onComplete(false);
                }
                return;
            }
            this.onComplete = onComplete;
            agent.speed = speed;
            agent.SetDestination(destination);
            isMoving = true;
        }

        public void StopMovement(bool notifyPendingCallback)
        {
            if (agent != null && agent.enabled && agent.hasPath)
            {
                agent.ResetPath();
            }
            Action<bool> pending = onComplete;
            onComplete = null;
            isMoving = false;
            if (notifyPendingCallback && pending != null)
            {
                pending(false);
            }
        }

        void Update()
        {
            if (!isMoving)
            {
                return;
            }
            if (OnUpdate != null)
            {
                OnUpdate();
            }
            if (agent == null || !agent.enabled)
            {
                StopMovement(true);
                return;
            }
            if (!agent.hasPath)
            {
                Action<bool> pending = onComplete;
                onComplete = null;
                isMoving = false;
                if (pending != null)
                {
                    pending(true);
                }
            }
        }
    }
}
