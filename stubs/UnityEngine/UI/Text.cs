// Stand-in for UnityEngine.UI.Text (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // A label: holds the string it would draw.
    public class Text : Graphic
    {
        string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
