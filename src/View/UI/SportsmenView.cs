using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The sportsmen list: a row per sportsman type (with a training mark), the count against the
    /// capacity, and buttons to raise the capacity ("btnIncCapacity") and to open the agency
    /// ("btnSell"). Choosing a row points the camera at one of them.
    /// </summary>
    public class SportsmenView : UIBaseViewList<SportsmenViewItem>
    {
        public string sportsmenCount
        {
            set { genericView.SetText("sportsmenCount", value); }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.GetComponent<UnityEngine.UI.Button>("btnIncCapacity");
            genericView.GetComponent<UnityEngine.UI.Button>("btnSell");
        }
    }
}
