/*
 * Extends the pooled sublist with separated items, which are existing items added from outside and
 * placed ahead of the pooled ones. The public items list is rebuilt as separated items followed by
 * base items after each change, and the indexer reads from it. Separated items join click handling
 * and selection like pooled ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    public class DailyQuestNamesList : UIViewSeparatedSubList<DailyQuestViewItem>
    {
    }

    public class UIViewSeparatedSubList<T> : UIViewSubList<T> where T : UIBaseViewListItem
    {
        private List<T> _separatedItems = new List<T>();
        public List<T> items = new List<T>();

        public List<T> separatedItems
        {
            get { return _separatedItems; }
        }

        public override void UpdateItemsCount(int count)
        {
            // count includes the separated items: a count of 4 with one separated item makes the
            // base keep 3, and index 0 is then the separated item.
            base.UpdateItemsCount(count - this.separatedItems.Count);
            this.UpdateItemsList();
        }

        private void UpdateItemsList()
        {
            items = separatedItems.Concat(base.items).ToList();
        }

        public void AddSeparatedItems(IEnumerable<T> myItems)
        {
            foreach (T item in myItems)
            {
                // Subscribing here sends clicks on separated items into the same selection
                // handling; RemoveAllSeparatedItems unsubscribes them.
                item.OnClickCallback += this.OnItemClick;
                this.separatedItems.Add(item);
            }

            this.UpdateItemsList();
        }

        public void RemoveAllSeparatedItems()
        {
            foreach (T item in separatedItems)
            {
                item.OnClickCallback -= this.OnItemClick;
            }
            separatedItems.Clear();

            this.UpdateItemsList();
        }

        protected override void SetSelected(UIBaseViewListItem item)
        {
            foreach (T otherItem in separatedItems)
            {
                // Only the clicked separated item stays selected; the base call handles pooled
                // items.
                otherItem.selected = otherItem == item;
            }

            base.SetSelected(item);
        }

        public override T this[int i]
        {
            get { return this.items[i]; }
        }
    }
}
