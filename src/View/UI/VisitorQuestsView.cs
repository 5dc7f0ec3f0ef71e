using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Visitor quests list: a row per visitor quest (or its refresh timer), and, once the club can
    /// grow, a row telling the style level of the next visitor. OnLiveUpdate_Callback runs every
    /// frame while the list is open (the timers).
    /// </summary>
    public class VisitorQuestsView : UIBaseViewList<VisitorQuestsViewItem>
    {
        public UIBaseView.OnLiveUpdate_Delegate OnLiveUpdate_Callback;

        public string txtVisitorCount
        {
            set { genericView.SetText("visitorCount", value); }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        private void Update()
        {
            if (OnLiveUpdate_Callback != null)
                OnLiveUpdate_Callback();
        }
    }
}
