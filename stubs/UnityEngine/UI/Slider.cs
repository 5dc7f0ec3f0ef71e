// Stand-in for UnityEngine.UI.Slider (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // A bar whose value stays between 0 and 1.
    public class Slider : Selectable
    {
        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Clamp(value); }
        }

        float Clamp(float v)
        {
            return Mathf.Clamp(v, m_MinValue, m_MaxValue);
        }
    }
}
