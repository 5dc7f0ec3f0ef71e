// Stand-in for UnityEngine.UI.ColorBlock (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine.UI
{
    // The tints a Selectable uses for each of its states.
    [Serializable]
    public struct ColorBlock
    {
        Color m_NormalColor;
        Color m_DisabledColor;

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color disabledColor
        {
            get { return m_DisabledColor; }
            set { m_DisabledColor = value; }
        }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                var block = new ColorBlock();
                block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
                block.m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
                return block;
            }
        }
    }
}
