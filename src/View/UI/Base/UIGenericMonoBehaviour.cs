using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// Base of the UI components that reach their parts through a generic view on the same object.
    /// Subclasses declare their own Awake, so the generic view is added with the component and
    /// also found lazily.
    /// </summary>
    [RequireComponent(typeof(UIGenericView))]
    public class UIGenericMonoBehaviour : MonoBehaviour
    {
        private UIGenericView _genericView;

        public UIGenericView genericView
        {
            get
            {
                if (_genericView == null)
                {
                    _genericView = GetComponent<UIGenericView>();
                    if (_genericView == null)
                        _genericView = gameObject.AddComponent<UIGenericView>();
                }
                return _genericView;
            }
        }
    }
}
