/*
 * Fills an action icon from a character's state. Desire shows the exercise sprite at actionIcon,
 * and its text gives icon and tier. Arms, Cardio, Legs and Torso show the sprite for their
 * exercise type with the count still needed. Every other state loads "UI/Overhead/" plus the state
 * name from Resources. Both sprite lookups fall back to that same Resources path when the
 * GUICollections singleton or its list is missing, or the index is out of range.
 */
using Core.Assets;
using Data;
using UnityEngine;

namespace View.UI.OverheadUI.Data
{
    /// <summary>
    /// What a character's overhead icon shows: its state, and for a wanted exercise the exercise's
    /// icon and tier, for a wanted stat the iterations still needed.
    /// </summary>
    public class OverheadUIDataCharacter
    {
        public enum State
        {
            Idle,
            Desire,
            TrainerLevelup,
            TrainerWorkMax,
            Angry,
            Happy,
            Question,
            BecameSportsmen,
            Gold,
            Arms,
            Cardio,
            Legs,
            Torso,
            Complete,
            Timer,
        }

        public State state;
        /// <summary>
        /// Exercise icon index (Desire).
        /// </summary>
        public int actionIcon;
        /// <summary>
        /// Exercise tier (Desire).
        /// </summary>
        public int level;
        /// <summary>
        /// Iterations still needed (Arms, Cardio, Legs, Torso).
        /// </summary>
        public int statRemaining;

        public void ApplyData(SingleActionIcon icon)
        {
            if (icon == null)
            {
                return;
            }
            switch (state)
            {
                case State.Desire:
                    // Example: actionIcon 3 and level 1 give the text "Desire: icon 3, tier 1".
                    icon.SetData(state.ToString(), GetExerciseSprite(), string.Format("{0}: icon {1}, tier {2}", state, actionIcon, level));
                    break;
                case State.Arms:
                case State.Cardio:
                case State.Legs:
                case State.Torso:
                    // Example: Legs with statRemaining 5 gives "Legs x5".
                    icon.SetData(state.ToString(), GetStatSprite(), string.Format("{0} x{1}", state, statRemaining));
                    break;
                default:
                    // Covers states such as Idle, Timer and Complete; if no sprite exists at that
                    // path, Resources.Load gives null.
                    icon.SetData(state.ToString(), Resources.Load<Sprite>("UI/Overhead/" + state), state.ToString());
                    break;
            }
        }

        Sprite GetExerciseSprite()
        {
            GUICollections collections = SingletonResource<GUICollections>.instance;
            // Each link is checked so that a missing collection or list, or a negative or too
            // large actionIcon, falls back to Resources instead of throwing.
            if (collections != null && collections.exerciseSpritesList != null && collections.exerciseSpritesList.array != null
                && actionIcon >= 0 && actionIcon < collections.exerciseSpritesList.array.Length)
            {
                return collections.exerciseSpritesList.array[actionIcon];
            }
            return Resources.Load<Sprite>("UI/Overhead/" + state);
        }

        Sprite GetStatSprite()
        {
            ExerciseType type;
            switch (state)
            {
                case State.Arms:
                    type = ExerciseType.Arms;
                    break;
                case State.Cardio:
                    type = ExerciseType.Cardio;
                    break;
                case State.Legs:
                    type = ExerciseType.Legs;
                    break;
                // ApplyData calls this only for the four stat states, so the default case here
                // means Torso.
                default:
                    type = ExerciseType.Torso;
                    break;
            }
            // The exercise type becomes an index into stateSpritesList, not exerciseSpritesList.
            int idx = GUICollections.GetIconIdxForExerciseType(type);
            GUICollections collections = SingletonResource<GUICollections>.instance;
            if (collections != null && collections.stateSpritesList != null && collections.stateSpritesList.array != null
                && idx >= 0 && idx < collections.stateSpritesList.array.Length)
            {
                return collections.stateSpritesList.array[idx];
            }
            return Resources.Load<Sprite>("UI/Overhead/" + state);
        }
    }
}
