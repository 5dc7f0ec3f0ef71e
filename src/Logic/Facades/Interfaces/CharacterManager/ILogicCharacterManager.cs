using Data.Quests;
using Data.Room;

namespace Logic.Facades.Interfaces.CharacterManager
{
    /// <summary>
    /// The character manager as its presenter sees it: selection, visitor requests, quest lookups
    /// and moving the selected character.
    /// </summary>
    public interface ILogicCharacterManager
    {
        bool hasSelection { get; }
        int selectedCharacterId { get; }
        LogicSportsmen sportsmen { get; }

        bool SelectCharacterRequest(int id);
        void DeselectCharacterIfSelectedRequest(int id);
        bool KickVisitorRequest(int id);
        bool ClaimVisitorQuestRequest(int id);
        void SkipExerciseRequest(int id);
        bool MoveCharacterRequest(int id, RoomCoordinates coordinates);

        QuestStage? GetQuestStage(int id);
        bool IsAssistantClient(int id);
        VisitorQuestObjectiveData GetVisitorQuestCurrentObjectiveData(int id);
    }
}
