using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Tells the player what unlocks the sport club.
    /// </summary>
    public class SportClubLockedView : UIBaseView
    {
        public string description
        {
            set { genericView.SetText("description", value); }
        }

        private void Awake()
        {
            BindCloseButton();
        }
    }
}
