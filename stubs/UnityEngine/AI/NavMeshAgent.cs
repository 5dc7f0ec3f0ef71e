// Stand-in for UnityEngine.NavMeshAgent (Unity engine, pre-5.5 namespace), for building and running off-engine.
using System;

namespace UnityEngine
{
    // Walks its object to a destination. Off-engine there is no navigation mesh: the path is the straight line,
    // covered at speed units a second, and the agent arrives once within stoppingDistance of the destination.
    public sealed class NavMeshAgent : Behaviour
    {
        float m_Speed = 3.5f;
        float m_AngularSpeed = 120f;
        float m_Acceleration = 8f;
        float m_StoppingDistance;
        float m_Radius = 0.5f;
        bool m_UpdateRotation = true;
        [NonSerialized] Vector3 target;
        [NonSerialized] bool pathSet;
        [NonSerialized] bool stopped;
        [NonSerialized] float remaining;
        [NonSerialized] Vector3 currentVelocity;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float angularSpeed
        {
            get { return m_AngularSpeed; }
            set { m_AngularSpeed = value; }
        }

        public float acceleration
        {
            get { return m_Acceleration; }
            set { m_Acceleration = value; }
        }

        public float stoppingDistance
        {
            get { return m_StoppingDistance; }
            set { m_StoppingDistance = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public bool updateRotation
        {
            get { return m_UpdateRotation; }
            set { m_UpdateRotation = value; }
        }

        public Vector3 destination
        {
            get { return pathSet ? target : transform.position; }
            set { SetDestination(value); }
        }

        public bool hasPath
        {
            get { return pathSet; }
        }

        // Paths are worked out at once.
        public bool pathPending
        {
            get { return false; }
        }

        public float remainingDistance
        {
            get { return remaining; }
        }

        public Vector3 velocity
        {
            get { return currentVelocity; }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            pathSet = true;
            remaining = Vector3.Distance(transform.position, target);
            return true;
        }

        public void ResetPath()
        {
            pathSet = false;
            remaining = 0f;
            currentVelocity = Vector3.zero;
        }

        public void Stop()
        {
            stopped = true;
        }

        public void Resume()
        {
            stopped = false;
        }

        protected internal override void OnEngineUpdate()
        {
            currentVelocity = Vector3.zero;
            if (!pathSet)
            {
                return;
            }
            var position = transform.position;
            var offset = target - position;
            float distance = offset.magnitude;
            if (!stopped && distance > m_StoppingDistance)
            {
                float step = Math.Min(m_Speed * Time.deltaTime, distance);
                var direction = offset / distance;
                transform.position = position + direction * step;
                distance -= step;
                if (Time.deltaTime > 0f)
                {
                    currentVelocity = direction * (step / Time.deltaTime);
                }
                var flat = new Vector3(direction.x, 0f, direction.z);
                if (m_UpdateRotation && flat != Vector3.zero)
                {
                    transform.rotation = Quaternion.LookRotation(flat);
                }
            }
            remaining = distance;
            if (distance <= m_StoppingDistance)
            {
                ResetPath();
            }
        }
    }
}
