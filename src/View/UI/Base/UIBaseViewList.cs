using System;
using System.Collections.Generic;
using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// A window whose content is one list of rows, kept under its "items" part.
    /// </summary>
    public class UIBaseViewList<T> : UIBaseView where T : UIBaseViewListItem
    {
        /// <summary>
        /// Row prefab; none makes each row in code.
        /// </summary>
        public GameObject itemPrefab;

        private UIViewSubList<T> _list;

        public UIViewSubList<T> list
        {
            get
            {
                if (_list == null)
                    _list = UIViewSubListFactory<UIViewSubList<T>, T>.CreateUiList(genericView.GetTransform("items"), itemPrefab);
                return _list;
            }
        }

        public List<T> items
        {
            get { return list.items; }
        }

        public Action<T> OnItemSelected_Callback
        {
            get { return list.OnItemSelected_Callback; }
            set { list.OnItemSelected_Callback = value; }
        }

        public void UpdateItemsCount(int count)
        {
            list.UpdateItemsCount(count);
        }

        public void SetSelectedItem(T item, bool invokeCallback)
        {
            list.SetSelectedItem(item, invokeCallback);
        }
    }
}
