/*
 * Declares the callback signatures for character selection, deselection, creation, removal and the
 * start and end of an exercise, and the interface through which other presenters read the selected
 * character's id, subscribe to selection changes, fetch character actors and portraits, and ask
 * for a character to be selected or deselected.
 */
using Data;
using Data.Person.Info;
using UnityEngine;
using View.Actors;

namespace Presentation.Providers
{
    public delegate void OnCharacterSelected(int id, IPersonInfo personInfo);
    public delegate void OnCharacterDeselected(int id);
    public delegate void OnCharacterCreated(int id, IPersonInfo personInfo);
    public delegate void OnCharacterRemoved(int id);
    public delegate void OnStartExercise(int id, int equipmentId, int exerciseAnimation, float speed);
    public delegate void OnEndExercise(int id, int equipmentId, Exercise exercise, bool skipped);

    /// <summary>
    /// The character presenter as other presenters and HUD panels see it: the selection, the actors
    /// and their portraits.
    /// </summary>
    public interface ICharacterInteractionProvider
    {
        int selectedCharacterId { get; }

        event OnCharacterSelected onCharacterSelected;
        event OnCharacterDeselected onCharacterDeselected;

        ICharacterActor GetCharacterActor(int id);
        bool SelectCharacter(int id);
        void DeselectCharacter(int id);
        /// <summary>
        /// Hands back the portrait object and, through portraitHeadBounds, bounds for the
        /// portrait's head.
        /// </summary>
        GameObject GetPortraitForCharacter(int id, out Bounds portraitHeadBounds);
    }
}
