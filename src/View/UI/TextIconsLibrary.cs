using System;
using UnityEngine;

namespace View.UI
{
    /// <summary>
    /// Small icons shown next to text: one per stat, indexed by the stat's ExerciseType value.
    /// </summary>
    [Serializable]
    public class TextIconsLibrary
    {
        public Sprite[] statIcons;

        /// <summary>
        /// The icon of the stat, or null for an index without one.
        /// </summary>
        public Sprite GetStatIcon(int statIndex)
        {
            if (statIcons == null || statIndex < 0 || statIndex >= statIcons.Length)
            {
                return null;
            }
            return statIcons[statIndex];
        }
    }
}
