/*
 * A developer window that closes through its bound close button and exposes its add-sportsman
 * button so other code can attach the cheat.
 */
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Developer panel with cheat buttons.
    /// </summary>
    public class DebugView : UIBaseView
    {
        public Button btnAddSportsman
        {
            get { return genericView.GetComponent<Button>("btnAddSportsman"); }
        }

        private void Awake()
        {
            BindCloseButton();
        }
    }
}
