using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Hire window: one row per assistant on offer; choosing a row hires that assistant.
    /// </summary>
    public class HireAssistantsView : UIBaseView
    {
        /// <summary>
        /// Row prefab; none makes each row in code.
        /// </summary>
        public GameObject itemPrefab;

        private UIViewSubList<HireAssistantsViewItem> _hireItems;

        public UIViewSubList<HireAssistantsViewItem> hireItems
        {
            get
            {
                if (_hireItems == null)
                    _hireItems = UIViewSubListFactory<UIViewSubList<HireAssistantsViewItem>, HireAssistantsViewItem>.CreateUiList(genericView.GetTransform("hireItems"), itemPrefab);
                return _hireItems;
            }
        }

        private void Awake()
        {
            BindCloseButton();
        }
    }
}
