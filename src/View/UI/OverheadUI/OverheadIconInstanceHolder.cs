using System;
using UnityEngine;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// An icon prefab and the one icon made from it. The constructor with a prefab makes the icon at
    /// once; a holder set in the inspector makes it with Instantiate. Making it again replaces the
    /// old one.
    /// </summary>
    [Serializable]
    public class OverheadIconInstanceHolder<T> where T : OverheadIcon
    {
        public T prefab;

        [NonSerialized]
        T instanceObject;

        public OverheadIconInstanceHolder()
        {
        }

        public OverheadIconInstanceHolder(T prefab, MonoBehaviour owner = null, bool frontIcon = false)
        {
            this.prefab = prefab;
            Instantiate(owner, frontIcon);
        }

        public T instance
        {
            get { return icon != null ? instanceObject : null; }
        }

        public OverheadIcon icon
        {
            get { return instanceObject; }
        }

        public T Instantiate(MonoBehaviour owner = null, bool frontIcon = false)
        {
            if (icon != null)
            {
                UnityEngine.Object.Destroy(icon.gameObject);
            }
            instanceObject = null;
            if (prefab == null)
            {
                Debug.LogErrorFormat("OverheadIconInstanceHolder<{0}>: no icon prefab set.", typeof(T).Name);
                return null;
            }
            instanceObject = UnityEngine.Object.Instantiate(prefab, OverheadUIManager.instance.transform);
            instanceObject.name = prefab.name;
            if (owner != null)
            {
                instanceObject.owner = owner;
            }
            instanceObject.frontIcon = frontIcon;
            return instanceObject;
        }
    }
}
