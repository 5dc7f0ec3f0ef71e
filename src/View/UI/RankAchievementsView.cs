using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Achievements window of the current rank: rank name, how much of the rank is done, and a
    /// row per task. hq is the headquarters building the camera travels to when the window opens.
    /// </summary>
    public class RankAchievementsView : UIBaseViewList<RankAchievementsViewListItem>
    {
        public GameObject hq;

        public float completedRatio
        {
            set
            {
                genericView.GetComponent<Slider>("completedBar").value = value;
                genericView.SetText("completed", Mathf.RoundToInt(Mathf.Clamp01(value) * 100f) + "%");
            }
        }

        public string rankName
        {
            set { genericView.SetText("rankName", value); }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        /// <summary>
        /// Scrolls the rows so that the given row sits in the middle of the list.
        /// </summary>
        public void CenterScrollToItem(RectTransform item)
        {
            var content = list.transform as RectTransform;
            if (content == null || item == null || !item.IsChildOf(content))
                return;

            Vector3 itemInContent = content.InverseTransformPoint(item.position);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y - itemInContent.y);
        }

        /// <summary>
        /// Lays the rows out again from the top: one under the other, by their height.
        /// </summary>
        public void UglyHackFixLayout()
        {
            float y = 0f;
            foreach (RankAchievementsViewListItem item in items)
            {
                var row = item.transform as RectTransform;
                if (row == null)
                    continue;
                row.anchoredPosition = new Vector2(row.anchoredPosition.x, y);
                y -= row.rect.height;
            }
        }
    }
}
