using System;
using Data.Person;
using Data.Person.Info;
using Presentation.Providers;
using UnityEngine;
using View.Actors.Settings;
using View.Actors.Setup;
using View.Rooms;

namespace View.Actors
{
    /// <summary>
    /// A character in a room: it walks, exercises on equipment, turns, plays emotes and gives its
    /// portrait. Every queued action runs after the ones queued before it.
    /// </summary>
    public interface ICharacterActor : IActor
    {
        IPersonInfo personInfo { get; }

        event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

        void Init(ICharacterActorSharedDataProvider sharedDataProvider, int id, IPersonInfo personInfo, RoomConductor roomConductor, DisplayMode displayMode, CharacterSetupData characterSetupData, RuntimeCharacterSetupData runtimeCharacterSetup, CharacterActorSettings actorSettings, Vector3 worldPosition, Quaternion rotation);

        /// <summary>
        /// Walks (or runs) to the point; onMovementComplete gets the id and whether it arrived.
        /// </summary>
        void Move(Vector3 targetWorldPos, bool run, int priorityDelta, Action<int, bool> onMovementComplete);

        void StopMovement();

        void QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float exerciseSpeed);

        void QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider);

        void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete);

        /// <summary>
        /// Plays the emote until it has played repeats times (0 and 1: once; negative: until
        /// something else is played, without completeCallback). The third argument turns the
        /// character to the camera first; callers name it cancelExercise.
        /// </summary>
        void QueuePlayEmoteAnimation(AnimationSocial animationId, int repeats = 0, bool cancelExercise = false, Action completeCallback = null);

        GameObject GetPortraitObject(out Bounds headBounds);

        void ReleasePortraitObject();

        Vector3 GetNearestWorldPoint(Vector3 position);

        Vector3 GetNearestWorldPoint(Vector3 position, float customRadius);

        void UpdateAppearance();
    }
}
