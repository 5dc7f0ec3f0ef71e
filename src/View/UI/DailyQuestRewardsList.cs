/*
 * Binds the generic sublist to LaneQuestRewardItem so daily quest rewards reuse lane quest slots.
 */
using View.UI.Base;

namespace View.UI
{
    public class DailyQuestRewardsList : UIViewSubList<LaneQuestRewardItem>
    {
    }
}
