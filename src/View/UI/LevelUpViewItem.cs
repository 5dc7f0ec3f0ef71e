using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One thing a level-up brings; each setter turns the row into that kind of row.
    /// </summary>
    public class LevelUpViewItem : UIBaseViewListItem
    {
        public int coins
        {
            set { Fill(Data.Cost.GetSpriteCoins(), value.ToString()); }
        }

        /// <summary>
        /// Newly unlocked equipment or decor, by its prefab name.
        /// </summary>
        public string prefabName
        {
            set { Fill(Resources.Load<Sprite>("UI/Icons/Shop/" + value), value); }
        }

        public int wallFloorIdx
        {
            set { Fill(Resources.Load<Sprite>("UI/Icons/WallFloor/" + value), Data.Loc.Get("levelUpWallFloor")); }
        }

        public bool capacityOn
        {
            set
            {
                if (value)
                    Fill(Resources.Load<Sprite>("UI/Icons/StorageCapacity"), Data.Loc.Get("levelUpStorageCapacity"));
            }
        }

        public bool expandOn
        {
            set
            {
                if (value)
                    Fill(Resources.Load<Sprite>("UI/Icons/Expand"), Data.Loc.Get("levelUpExpandAvailable"));
            }
        }

        public void SetResource(Sprite sprite, int count)
        {
            Fill(sprite, "x" + count);
        }

        private void Fill(Sprite sprite, string text)
        {
            genericView.SetSprite("icon", sprite);
            genericView.SetText("text", text);
        }
    }
}
