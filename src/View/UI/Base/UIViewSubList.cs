/*
 * Keeps a pool of row components under this object and exposes the first count of them as items.
 * UpdateItemsCount grows the pool through CreateNewItem, hooking each new row's click to
 * OnItemClick, then switches rows on or off by index. A click or SetSelectedItem marks one row in
 * items as selected and may raise OnItemSelected_Callback. A selection that falls outside a
 * shrunken items list is dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// Rows of one item type under this object. Rows are made from the item prefab, or, with no
    /// prefab, as a new object carrying just the item component; rows beyond the wanted count are
    /// switched off and reused later. items holds exactly the rows in use.
    /// </summary>
    public class UIViewSubList<T> : MonoBehaviour where T : UIBaseViewListItem
    {
        public GameObject itemPrefab;

        [HideInInspector] public List<T> items = new List<T>();

        [HideInInspector] public Action<T> OnItemSelected_Callback;

        /// <summary>
        /// Every row ever made, in creation order; it never shrinks, so rows are reused.
        /// </summary>
        private readonly List<T> pool = new List<T>();
        private T _selectedItem;

        public T selectedItem
        {
            get { return _selectedItem; }
        }

        public virtual T this[int i]
        {
            get { return items[i]; }
        }

        public virtual void UpdateItemsCount(int count)
        {
            // A negative count acts as zero.
            if (count < 0)
                count = 0;

            while (pool.Count < count)
            {
                T item = CreateNewItem();
                // Subscribed once, when the row is created, so a reused row never gets a second
                // handler.
                item.OnClickCallback += OnItemClick;
                pool.Add(item);
            }

            for (int i = 0; i < pool.Count; i++)
                pool[i].gameObject.SetActive(i < count);

            // A new list each time. With 5 pooled rows and count 3, rows 0 to 2 are on, rows 3 and
            // 4 are off, and items holds rows 0 to 2.
            items = pool.GetRange(0, count);
            if (_selectedItem != null && !items.Contains(_selectedItem))
                _selectedItem = null;
        }

        public void SetSelectedItem(T item, bool invokeCallback)
        {
            SetSelected(item);
            if (invokeCallback && OnItemSelected_Callback != null)
                OnItemSelected_Callback(item);
        }

        protected virtual T CreateNewItem()
        {
            GameObject go;
            if (itemPrefab != null)
            {
                go = (GameObject)Instantiate(itemPrefab, transform, false);
            }
            else
            {
                go = new GameObject();
                go.transform.SetParent(transform, false);
                go.AddComponent<RectTransform>();
            }
            // Named by its pool index before it is added, giving item0, item1 and so on.
            go.name = "item" + pool.Count;
            go.SetActive(true);

            T item = go.GetComponent<T>();
            if (item == null)
                item = go.AddComponent<T>();
            return item;
        }

        protected void OnItemClick(UIBaseViewListItem item)
        {
            SetSelected(item);
            if (OnItemSelected_Callback != null)
                OnItemSelected_Callback(item as T);
        }

        protected virtual void SetSelected(UIBaseViewListItem item)
        {
            // Only rows in use are updated; rows outside items keep their old flag.
            foreach (T listItem in items)
                listItem.selected = listItem == item;
            // An item of another type, or null, clears the selection.
            _selectedItem = item as T;
        }
    }
}
