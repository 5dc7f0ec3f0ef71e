using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Tells the player the juice bar opens with the gym.
    /// </summary>
    public class JuiceBarLockedView : UIBaseView
    {
        private void Awake()
        {
            BindCloseButton();
            genericView.SetText("message", Data.Loc.Get("juiceBarLockedMessage"));
        }
    }
}
