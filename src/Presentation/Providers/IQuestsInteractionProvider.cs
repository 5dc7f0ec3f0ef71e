using Logic.Quests;

namespace Presentation.Providers
{
    /// <summary>
    /// Quest queries for other presenters: the visitor quest of a character.
    /// </summary>
    public interface IQuestsInteractionProvider
    {
        VisitorQuestLogic GetVisitorQuest(int characterId);
    }
}
