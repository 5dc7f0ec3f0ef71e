using Core.Assets;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// One workout objective of an assistant: exercise icon, tier (-1: the icon is the exercise
    /// type's), done mark or a count.
    /// </summary>
    public class AssistantDetailsObjectiveItem : UIBaseViewListItem
    {
        public Sprite exerciseIcon
        {
            set { genericView.SetSprite("exerciseIcon", value); }
        }

        public int tier
        {
            set
            {
                Sprite[] tierSprites = SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array;
                bool known = value >= 0 && value < tierSprites.Length;
                genericView.SetActive("tier", known);
                if (known)
                    genericView.SetSprite("tier", tierSprites[value]);
            }
        }

        public bool isCompleted
        {
            set { genericView.SetActive("completedIcon", value); }
        }

        public string countTxt
        {
            set { genericView.SetText("count", value); }
        }
    }
}
