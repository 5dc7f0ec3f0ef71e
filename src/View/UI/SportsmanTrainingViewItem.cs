using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One training: from which sportsman into which, how many are free, the resource it uses and
    /// how many are in storage, and its duration.
    /// </summary>
    public class SportsmanTrainingViewItem : UIBaseViewListItem
    {
        private void Awake()
        {
            genericView.SetButtonCallback("btnTrain", () => OnPointerClick(null));
        }

        public void SetData(SportTrainingViewData.ExerciseViewData data)
        {
            genericView.SetText("name", data.name);
            genericView.SetSprite("trainFromIcon", data.trainFromIcon);
            genericView.SetSprite("trainToIcon", data.trainToIcon);
            genericView.SetText("sportsmenCount", "x" + data.sportsmenCount);
            genericView.SetActive("noSportsmen", data.sportsmenCount == 0);
            genericView.SetSprite("resourceIcon", data.resourceIcon);
            genericView.SetText("resourceCount", data.resourceCount + "/1");
            genericView.SetActive("noResource", data.resourceCount == 0);
            genericView.SetText("duration", data.duration);
        }
    }
}
