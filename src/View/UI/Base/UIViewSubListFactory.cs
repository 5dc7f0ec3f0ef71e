using UnityEngine;

namespace View.UI.Base
{
    /// <summary>
    /// Puts a list component on a root object and gives it its item prefab (none: rows are made in
    /// code).
    /// </summary>
    public static class UIViewSubListFactory<TList, TItem>
        where TList : UIViewSubList<TItem>
        where TItem : UIBaseViewListItem
    {
        public static TList CreateUiList(Transform root, string resourcesPath)
        {
            return CreateUiList(root, Resources.Load<GameObject>(resourcesPath));
        }

        public static TList CreateUiList(Transform root, GameObject prefab)
        {
            TList list = root.GetComponent<TList>();
            if (list == null)
                list = root.gameObject.AddComponent<TList>();
            list.itemPrefab = prefab;
            return list;
        }
    }
}
