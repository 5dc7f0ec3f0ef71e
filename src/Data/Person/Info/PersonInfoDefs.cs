/*
 * Declares three extensions of IPersonInfo. They expose an assistant's state, a sportsman's type
 * and current exercise, and a visitor's quest data.
 */
using Data.Quests;

namespace Data.Person.Info
{
    public interface IPersonAssistantInfo : IPersonInfo
    {
        AssistantState GetAssistantState();
    }

    public interface IPersonSportsmanInfo : IPersonInfo
    {
        SportsmanType sportsmanType { get; }
        int currentSportExerciseId { get; }
        SportsmanType currentOrNextSportsmanType { get; }
    }

    public interface IPersonVisitorInfo : IPersonInfo
    {
        VisitorQuestData visitorQuestData { get; }
    }
}
