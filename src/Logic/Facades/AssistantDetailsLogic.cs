/*
 * Passes assistant queries and actions from the bridged presenter to gameCore.assistants and
 * returns its results unchanged. The one exception is GetSkipWorkoutCost, which works out a price
 * itself. Each Try method returns the subsystem's bool, so a false result means the assistants
 * subsystem rejected the action.
 */
using System.Linq;
using Bridge;
using Data;
using Data.Person;
using UnityEngine;

namespace Logic.Facades
{
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Assistant Details"), DisallowMultipleComponent]
    [BindBridgeInterface(typeof(Presentation.Facades.AssistantDetailsPresenter))]
    public class AssistantDetailsLogic : BaseLogicFacade
    {
        public PersonAssistantData GetAssistantById(int assistantid)
        {
            return gameCore.assistants.GetAssistantData(assistantid);
        }

        public int GetLevelUpExp(PersonAssistantData assistant)
        {
            // Only the assistant's id is passed on, so the assistant argument must not be null.
            return gameCore.assistants.GetLevelUpExp(assistant.id);
        }

        public int GetMaxClients(PersonAssistantData assistant)
        {
            return gameCore.assistants.GetMaxClients(assistant.id);
        }

        public bool TryStartWork(int assistantId, int clientsCount)
        {
            return gameCore.assistants.TryStartWork(assistantId, clientsCount);
        }

        public bool TryCollectReward(int assistantId)
        {
            return gameCore.assistants.TryCollectReward(assistantId);
        }

        public bool TryTrainAssistant(int assistantId)
        {
            return gameCore.assistants.TryTrainAssistant(assistantId);
        }

        public bool TryCancelTrainAssistant(int assistantId)
        {
            return gameCore.assistants.TryCancelTrainAssistant(assistantId);
        }

        public bool TryLevelUp(int assistantId)
        {
            return gameCore.assistants.TryLevelUp(assistantId);
        }

        public bool IsAssistantHasOngoingQuest(int assistantId)
        {
            return gameCore.assistants.IsAssistantHasOngoingQuest(assistantId);
        }

        public int GetSkipWorkoutCost(System.Collections.Generic.Dictionary<Data.Exercise, int> exercises)
        {
            // Multiplies each exercise's skip cost by its count and adds the results. For example,
            // {A: 2, B: 1} costs 2 × cost(A) + cost(B). The duration is cut to whole seconds
            // before pricing, and an empty dictionary costs 0.
            return exercises.Sum(i => global::Core.DynamicPrice.GetSkipCost((int)i.Key.duration.TotalSeconds) * i.Value);
        }
    }
}
