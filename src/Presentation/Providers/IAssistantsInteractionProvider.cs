using Data.Person;
using Logic.Characters;

namespace Presentation.Providers
{
    /// <summary>
    /// Assistant queries for the HUD panels and other presenters: an assistant's data, its clients
    /// and reward, and a client's assistant.
    /// </summary>
    public interface IAssistantsInteractionProvider
    {
        PersonAssistantData GetAssistantData(int assistantId);
        int[] GetAssistantClients(int assistantId);
        int GetCollectedCoinsReward(int assistantId);
        PersonAssistantClient GetAssistantClient(int clientId);
        PersonAssistant GetAssistantForClient(int id);
    }
}
