using System.Linq;
using Core.Assets;
using UnityEngine;
using View.UI.Base;

namespace View.UI.HUD
{
    /// <summary>
    /// An exercise task icon on a character panel: exercise picture, tier, done mark and count.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Generic Character Panel Icon")]
    public class HUDGenericCharacterPanelIcon : UIGenericMonoBehaviour
    {
        /// <summary>
        /// An empty icon shows none of its parts.
        /// </summary>
        public virtual bool empty
        {
            set
            {
                genericView.SetActive("ExerciseIcon", !value);
                genericView.SetActive("Tier", !value);
                genericView.SetActive("Count", !value);
                if (value)
                    genericView.SetActive("Done", false);
            }
        }

        public bool done
        {
            set { genericView.SetActive("Done", value); }
        }

        public Sprite exerciseSprite
        {
            set
            {
                genericView.SetSprite("ExerciseIcon", value);
                genericView.SetActive("ExerciseIcon", true);
            }
        }

        /// <summary>
        /// Negative: no tier shown.
        /// </summary>
        public int tier
        {
            set
            {
                Sprite[] tierSprites = SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array;
                bool known = value >= 0 && value < tierSprites.Length;
                genericView.SetActive("Tier", known);
                if (known)
                    genericView.SetSprite("Tier", tierSprites[value]);
            }
        }

        public string txtCount
        {
            set { genericView.SetText("Count", value); }
        }
    }
}
