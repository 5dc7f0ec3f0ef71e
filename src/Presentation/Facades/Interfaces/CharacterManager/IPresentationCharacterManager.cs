using System;
using Data;
using Data.Person;
using Data.Person.Info;
using Data.Room;

namespace Presentation.Facades.Interfaces.CharacterManager
{
    public delegate void CharacterPositionUpdated(int id, RoomCoordinates position, float heading);

    /// <summary>
    /// The character presenter as the character logic calls it: actors created, destroyed, moved,
    /// stopped, exercising, emoting, looking at things, hints and the full sport room warning.
    /// </summary>
    public interface IPresentationCharacterManager
    {
        event CharacterPositionUpdated onCharacterPositionUpdated;

        void CreateCharacterRequest(int id, IPersonInfo personInfo, CharacterDestination spawnDestination);
        void DestroyCharacterRequest(int id);
        void MoveCharacterRequest(int id, CharacterDestination destination, bool run, int priorityDelta, Action<int, bool> onComplete);
        void StopCharacterRequest(int id);
        void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation, float speed);
        void EndExerciseRequest(int id, int equipmentId, Exercise exercise, bool skipped);
        void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete);
        void PersonLookAtRequest(int id, CharacterDestination lookAtDestination, Action onComplete);
        void ShowHintOverheadUIIcon(int id, string text);
        void WarnSportRoomFull();
    }
}
