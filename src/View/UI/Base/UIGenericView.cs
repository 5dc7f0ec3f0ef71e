using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace View.UI.Base
{
    /// <summary>
    /// Reaches the named parts of a view: a descendant is found by its GameObject name (nearest
    /// first, not looking inside nested views) and remembered. A part that does not exist yet is
    /// created as a child of the view, with the component asked for, so every view works from a
    /// bare GameObject.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Base/Generic View")]
    [DisallowMultipleComponent]
    public class UIGenericView : MonoBehaviour
    {
        /// <summary>
        /// Free label of this view; lists set it to tell their items apart.
        /// </summary>
        public string alias;

        private readonly Dictionary<string, Transform> parts = new Dictionary<string, Transform>();
        private readonly Dictionary<string, UnityAction> buttonCallbacks = new Dictionary<string, UnityAction>();
        private readonly Dictionary<string, UnityAction<bool>> toggleCallbacks = new Dictionary<string, UnityAction<bool>>();

        public Transform GetTransform(string partName)
        {
            Transform part;
            if (parts.TryGetValue(partName, out part) && part != null && part.IsChildOf(transform))
                return part;

            part = FindPart(partName);
            if (part == null)
                part = CreatePart(partName);
            parts[partName] = part;
            return part;
        }

        /// <summary>
        /// The component T on the named part; added to the part when it has none.
        /// </summary>
        public T GetComponent<T>(string partName) where T : Component
        {
            Transform part = GetTransform(partName);
            T component = part.GetComponent<T>();
            if (component == null)
                component = (T)part.gameObject.AddComponent(typeof(T));
            return component;
        }

        public void SetText(string partName, string value)
        {
            GetComponent<Text>(partName).text = value;
        }

        public void SetActive(string partName, bool value)
        {
            GetTransform(partName).gameObject.SetActive(value);
        }

        /// <summary>
        /// Switches every direct child of the named part, not the part itself.
        /// </summary>
        public void SetActiveChildren(string partName, bool value)
        {
            foreach (Transform child in GetTransform(partName))
                child.gameObject.SetActive(value);
        }

        public void SetSprite(string partName, Sprite sprite)
        {
            GetComponent<Image>(partName).sprite = sprite;
        }

        /// <summary>
        /// Replaces the callback this view set on the named button before; null only removes it.
        /// Listeners added to the button by others stay.
        /// </summary>
        public void SetButtonCallback(string partName, Action callback)
        {
            Button button = GetComponent<Button>(partName);
            UnityAction old;
            if (buttonCallbacks.TryGetValue(partName, out old))
            {
                button.onClick.RemoveListener(old);
                buttonCallbacks.Remove(partName);
            }
            if (callback == null)
                return;

            UnityAction call = () =>
            {
                if (CanProcessButtons())
                    callback();
            };
            buttonCallbacks[partName] = call;
            button.onClick.AddListener(call);
        }

        /// <summary>
        /// Replaces the value-changed callback this view set on the named toggle before.
        /// </summary>
        public void SetToggleCallback(string partName, Action<bool> callback)
        {
            Toggle toggle = GetComponent<Toggle>(partName);
            UnityAction<bool> old;
            if (toggleCallbacks.TryGetValue(partName, out old))
            {
                toggle.onValueChanged.RemoveListener(old);
                toggleCallbacks.Remove(partName);
            }
            if (callback == null)
                return;

            UnityAction<bool> call = value =>
            {
                if (CanProcessButtons())
                    callback(value);
            };
            toggleCallbacks[partName] = call;
            toggle.onValueChanged.AddListener(call);
        }

        public void SetToggleOn(string partName, bool value)
        {
            GetComponent<Toggle>(partName).isOn = value;
        }

        /// <summary>
        /// A window set to ignore its buttons (tutorial steps) drops their callbacks, those of
        /// its parts and rows too.
        /// </summary>
        private bool CanProcessButtons()
        {
            UIBaseView view = GetComponentInParent<UIBaseView>();
            return view == null || view.enableProcessButtonHandles;
        }

        /// <summary>
        /// Breadth first, inactive parts included; a nested view (a part carrying its own generic
        /// view or generic behaviour) can itself match but is not searched inside, so a list
        /// item's parts never answer for the window's.
        /// </summary>
        private Transform FindPart(string partName)
        {
            var queue = new Queue<Transform>();
            foreach (Transform child in transform)
                queue.Enqueue(child);

            while (queue.Count > 0)
            {
                Transform current = queue.Dequeue();
                if (current.name == partName)
                    return current;
                if (current.GetComponent<UIGenericView>() != null || current.GetComponent<UIGenericMonoBehaviour>() != null)
                    continue;
                foreach (Transform child in current)
                    queue.Enqueue(child);
            }
            return null;
        }

        private Transform CreatePart(string partName)
        {
            var go = new GameObject(partName);
            go.layer = gameObject.layer;
            go.transform.SetParent(transform, false);
            go.AddComponent<RectTransform>();
            return go.transform;
        }
    }
}
