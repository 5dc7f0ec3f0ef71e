// Stand-in for UnityEngine.Rect (Unity engine), for building and running off-engine.
using System;
using System.Globalization;

namespace UnityEngine
{
    // An axis-aligned rectangle: position (x, y) is its minimum corner.
    public struct Rect : IEquatable<Rect>
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            m_x = position.x;
            m_y = position.y;
            m_width = size.x;
            m_height = size.y;
        }

        public float width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_width, m_height); }
            set
            {
                m_width = value.x;
                m_height = value.y;
            }
        }

        public Vector2 center
        {
            get { return new Vector2(m_x + m_width / 2f, m_y + m_height / 2f); }
            set
            {
                m_x = value.x - m_width / 2f;
                m_y = value.y - m_height / 2f;
            }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
        }

        // Setting one edge moves only that edge; the opposite edge stays where it was.
        public float xMin
        {
            get { return Math.Min(m_x, m_x + m_width); }
            set
            {
                float oldMax = xMax;
                m_x = value;
                m_width = oldMax - m_x;
            }
        }

        public float xMax
        {
            get { return Math.Max(m_x, m_x + m_width); }
            set { m_width = value - m_x; }
        }

        public float yMin
        {
            get { return Math.Min(m_y, m_y + m_height); }
            set
            {
                float oldMax = yMax;
                m_y = value;
                m_height = oldMax - m_y;
            }
        }

        public float yMax
        {
            get { return Math.Max(m_y, m_y + m_height); }
            set { m_height = value - m_y; }
        }

        /// <summary>
        /// Compares the four stored floats exactly. Unity also defines == and != with this test,
        /// but this stub lacks them, so code built against it must call Equals.
        /// </summary>
        public bool Equals(Rect other)
        {
            return m_x.Equals(other.m_x) && m_y.Equals(other.m_y) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height);
        }

        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_x, m_y, m_width, m_height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }
}
