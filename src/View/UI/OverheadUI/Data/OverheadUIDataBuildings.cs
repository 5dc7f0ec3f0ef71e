/*
 * Picks a building's overhead icon by state: ApplyData loads the sprite at "UI/Overhead/" plus the
 * state name and passes it to SetData with that name.
 */
using UnityEngine;

namespace View.UI.OverheadUI.Data
{
    /// <summary>
    /// What the overhead icon of a building shows.
    /// </summary>
    public class OverheadUIDataBuildings
    {
        public enum State
        {
            RoomStorage,
            LaneQuestAgent,
            LaneQuestCooldown,
            TimeQuestAgent,
        }

        public State state;

        public void ApplyData(SingleActionIcon icon)
        {
            if (icon != null)
            {
                // For LaneQuestCooldown the path is "UI/Overhead/LaneQuestCooldown".
                icon.SetData(state.ToString(), Resources.Load<Sprite>("UI/Overhead/" + state), state.ToString());
            }
        }
    }
}
