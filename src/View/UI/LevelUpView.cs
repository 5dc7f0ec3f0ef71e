using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Level-up window: the new level and a row per thing it brings (coins, equipment and decor,
    /// wall and floor, storage capacity, gym expansion, resources).
    /// </summary>
    public class LevelUpView : UIBaseViewList<LevelUpViewItem>
    {
        public int level
        {
            set { genericView.SetText("level", value.ToString()); }
        }

        private void Awake()
        {
            BindCloseButton();
        }
    }
}
