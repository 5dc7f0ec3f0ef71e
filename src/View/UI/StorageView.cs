using System;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Storage window: the stored resources, how full the storage is, a delete-mode toggle
    /// ("delete") and the upgrade button ("upgrade").
    /// </summary>
    public class StorageView : UIBaseViewList<StorageViewItem>
    {
        public Action<int> onTabSwitchedCallback;

        public float capacityRatio
        {
            set { genericView.GetComponent<Slider>("capacityBar").value = value; }
        }

        public string capacityRatioStr
        {
            set { genericView.SetText("capacity", value); }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        /// <summary>
        /// Drops the hint listeners of every row, the switched-off ones too.
        /// </summary>
        public void ClearHintCallbacks()
        {
            foreach (StorageViewItem item in list.GetComponentsInChildren<StorageViewItem>(true))
            {
                item.startHint.RemoveAllListeners();
                item.endHint.RemoveAllListeners();
            }
        }
    }
}
