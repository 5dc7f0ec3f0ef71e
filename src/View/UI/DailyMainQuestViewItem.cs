using UnityEngine;
using UnityEngine.UI;

namespace View.UI
{
    /// <summary>
    /// The main daily quest, pinned first in the daily quest list, with its overall progress.
    /// </summary>
    public class DailyMainQuestViewItem : DailyQuestViewItem
    {
        public void SetProgress(float progress)
        {
            progress = Mathf.Clamp01(progress);
            this.genericView.GetComponent<Slider>("progressBar").value = progress;
            this.genericView.SetText("progressText", Mathf.RoundToInt(progress * 100f) + "%");
        }
    }
}
