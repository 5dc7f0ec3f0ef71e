// Stand-in for UnityEngine.NavMeshAgent (Unity engine, pre-5.5 namespace), for building and running off-engine.
using System;

namespace UnityEngine
{
    // Walks its object to a destination. Off-engine there is no navigation mesh: the path is the straight line,
    // covered at speed units a second, and the agent arrives once within stoppingDistance of the destination.
    public sealed class NavMeshAgent : Behaviour
    {
        float m_Speed = 3.5f;
        float m_StoppingDistance;
        float m_Radius = 0.5f;
        bool m_UpdateRotation = true;
        [NonSerialized] Vector3 target;
        [NonSerialized] bool pathSet;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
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

        public bool hasPath
        {
            get { return pathSet; }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            pathSet = true;
            return true;
        }

        public void ResetPath()
        {
            pathSet = false;
        }

        protected internal override void OnEngineUpdate()
        {
            if (!pathSet)
            {
                return;
            }
            var position = transform.position;
            var offset = target - position;
            float distance = offset.magnitude;
            if (distance > m_StoppingDistance)
            {
                float step = Math.Min(m_Speed * Time.deltaTime, distance);
                var direction = offset / distance;
                transform.position = position + direction * step;
                distance -= step;
                var flat = new Vector3(direction.x, 0f, direction.z);
                if (m_UpdateRotation && flat != Vector3.zero)
                {
                    transform.rotation = Quaternion.LookRotation(flat);
                }
            }
            if (distance <= m_StoppingDistance)
            {
                ResetPath();
            }
        }
    }
}
