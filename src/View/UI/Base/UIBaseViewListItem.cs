using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace View.UI.Base
{
    /// <summary>
    /// One row of a list. A tap on the row (or on a part of it without its own handler) raises
    /// OnClickCallback with the row.
    /// </summary>
    public class UIBaseViewListItem : UIGenericMonoBehaviour, IPointerClickHandler
    {
        [HideInInspector] public int idx;

        [HideInInspector] public Action<UIBaseViewListItem> OnClickCallback;

        private bool _selected;

        public virtual bool selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClickCallback != null)
                OnClickCallback(this);
        }
    }
}
