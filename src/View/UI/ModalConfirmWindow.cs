using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A message over everything, outside the window manager (loading errors, network news): a
    /// header, a text, an OK button and, when a cancel callback is given, a cancel button. It is
    /// shown while its object is active; a button closes it before its callback runs.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Modal Confirm Window")]
    public class ModalConfirmWindow : UIGenericMonoBehaviour
    {
        public enum IconType
        {
            Default
        }

        private Action onOk;
        private Action onCancel;

        private void Awake()
        {
            genericView.SetButtonCallback("btnOk", () => Close(onOk));
            genericView.SetButtonCallback("btnCancel", () => Close(onCancel));
            gameObject.SetActive(false);
        }

        public void Show(string header, string text, Action ok, string okText, Action cancel, string cancelText, IconType iconType)
        {
            onOk = ok;
            onCancel = cancel;

            genericView.SetText("header", header);
            genericView.SetText("text", text);
            genericView.GetComponent<UIGenericView>("btnOk").SetText("label", okText);
            genericView.SetActive("btnCancel", cancel != null);
            genericView.GetComponent<UIGenericView>("btnCancel").SetText("label", cancelText);
            foreach (IconType type in Enum.GetValues(typeof(IconType)))
                genericView.SetActive("icon" + type, type == iconType);

            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }

        private void Close(Action callback)
        {
            onOk = null;
            onCancel = null;
            gameObject.SetActive(false);
            if (callback != null)
                callback();
        }
    }
}
