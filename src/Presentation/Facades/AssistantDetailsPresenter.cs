/*
 * Runs the assistant details window. The Bridge attribute binds AssistantDetailsLogic through
 * Subscribe, and Awake hooks the HUD's show-details event and every button event of the view.
 * ShowDetails sets the shared state, meaning the current assistant and the number of clients
 * chosen for work, which all later handlers read. So it must run before any button handler.
 * Actions ask the logic to try a change and redraw through UpdateView on success, which fills the
 * header, training buttons and portrait and then UpdateDetailsPanel for the state-specific panel.
 */
using Data;
using Logic.Facades;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core.Analytics;
using Data.Person;
using UnityEngine.Assertions;
using View.UI;
using View.UI.Base;
using View.UI.HUD.AssistantPanel;
using Presentation.Base;
using Object = UnityEngine.Object;

namespace Presentation.Facades
{
    [Bridge.BindBridgeInterface(typeof (AssistantDetailsLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Assistant Details")]
    public class AssistantDetailsPresenter : BasePresentationFacade<AssistantDetailsLogic>
    {
        /// <summary>
        /// Icons indexed by the integer value of an assistant skill's effect type. An index past
        /// the end gives no icon.
        /// </summary>
        [InspectorHelpers.ReorderableList(LabelsEnumType = typeof (AssistentSkillType))] public Sprite[] assistantSkillTypeIcons;

        private View.UI.AssistantDetailsView view => gui.assistantDetails;

        /// <summary>
        /// Clients picked for the next work session. ShowDetails resets it to 0; add and remove
        /// keep it between 0 and the logic's maximum.
        /// </summary>
        private int clientsToHire = 0;
        private PersonAssistantData assistant;
        private Transform portraitHolder;
        private GameObject portraitObject;

        [Bridge.BindBridgeSubscribe]
        void Subscribe(AssistantDetailsLogic logic)
        {
            this.logic = logic;
        }

        protected override UIBaseView GetView()
        {
            return view;
        }

        private void Awake()
        {
            // The portrait holder is looked up by name once here. The view events are wired before
            // any assistant is loaded, so they depend on ShowDetails having run.
            portraitHolder = view.genericView.GetTransform("portraitHolder");
            gui.hud.assistantPanel.onShowAssistantDetails += ShowDetails;
            view.addClientHandler += OnAddClient;
            view.removeClientHandler += OnRemoveClient;
            view.startWorkHandler += OnStartWork;
            view.collectWorkRewardHandler += OnCollectWorkReward;
            view.assistantTrainHandler += OnAssistantTrain;
            view.assistantCancelTrainHandler += OnAssistantCancelTrain;
            view.levelUpHandler += OnLevelUp;
        }

        /// <summary>
        /// A failed level-up with an unfinished level-up quest offers to skip the remaining
        /// workouts for bucks. A failure without such a quest does nothing.
        /// </summary>
        void OnLevelUp()
        {
            if (logic.TryLevelUp(assistant.id))
                UpdateView();
            else
            {
                //need to finish quest
                if (logic.IsAssistantHasOngoingQuest(assistant.id))
                {
                    var adata = logic.GetAssistantById(assistant.id);
                    var confirmWithBucks = gui.confirmWithBucks;

                    // Sums the remaining iterations per exercise and drops finished objectives.
                    // For example, run 2/5, run 3/3 and swim 1/4 give {run: 3, swim: 3}.
                    var needExercises = adata.levelUpQuest.objectives
                        .Select(o => new { exercise = o.exercise, count = o.iterationsGoal - o.iterationsDone })
                        .Where(i => i.count > 0)
                        .GroupBy(i => i.exercise)
                        .ToDictionary(ik => ik.Key, iv => iv.Sum(i => i.count));
                    int fitbucksCount = logic.GetSkipWorkoutCost(needExercises);
                    confirmWithBucks.OnNeedExercises(needExercises, fitbucksCount);
                    confirmWithBucks.OnConfirm = () =>
                    {
                        var cost = new Cost(Cost.CostType.BucksOnly, fitbucksCount);

                        // After payment every objective is completed up to its goal, then
                        // OnLevelUp runs again to retry the level-up with the quest done, before
                        // the view is refreshed and shown again.
                        if(logic.playerProfile.SpendMoney(cost, new Analytics.MoneyInfo("Assistants", "skip workout")))
                        {
                            foreach (var objective in adata.levelUpQuest.objectives)
                            {
                                objective.CompleteSteps(objective.iterationsGoal - objective.iterationsDone);
                            }
                            OnLevelUp();
                            UpdateView();
                            GoBackToMyView();
                        }
                    };
                }
            }
        }

        void OnAssistantTrain()
        {
            if (logic.TryTrainAssistant(assistant.id))
                UpdateView();
        }

        void OnAssistantCancelTrain()
        {
            if (logic.TryCancelTrainAssistant(assistant.id))
                UpdateView();
        }

        void OnCollectWorkReward()
        {
            if(logic.TryCollectReward(assistant.id))
            {
                UpdateView();
            }
        }

        /// <summary>
        /// Sends the chosen client count to the logic and closes the window only if the work
        /// actually started.
        /// </summary>
        void OnStartWork()
        {
            if (logic.TryStartWork(assistant.id, clientsToHire))
            {
                view.Hide();
            }
        }

        void OnRemoveClient()
        {
            if (clientsToHire > 0) clientsToHire--;
            UpdateDetailsPanel();
        }

        void OnAddClient()
        {
            Debug.LogFormat("clientsToHire {0}, max {1}, level {2}", clientsToHire, logic.GetMaxClients(assistant), assistant.level);
            if (clientsToHire < logic.GetMaxClients(assistant)) clientsToHire++;
            UpdateDetailsPanel();
        }

        void ShowDetails(int assistantid)
        {
            clientsToHire = 0;
            assistant = logic.GetAssistantById(assistantid);

            UpdateView();

            view.Show();
        }

        /// <summary>
        /// Reads the first skill only, so the assistant needs at least one skill. The portrait
        /// update is a coroutine and finishes at the end of the frame, after the text fields are
        /// set.
        /// </summary>
        void UpdateView()
        {
            StartCoroutine(UpdatePortraitDelayed());

            view.assistantName = assistant.name;
            view.assistantLevel = assistant.level;
            view.assistantSkillAmount = assistant.skills[0].effectAmount;

            int skillType = (int) assistant.skills[0].effectType;
            view.assistantSkillIcon = skillType >= assistantSkillTypeIcons.Length ? null : assistantSkillTypeIcons[skillType];

            view.SetExperienceRatio(assistant.experience, logic.GetLevelUpExp(assistant));

            view.HideDetailPanels();
            view.HideAssistantInfoButtons();

            int levelUpExp = logic.GetLevelUpExp(assistant);
            // Training buttons appear only once experience reaches the level-up threshold. For
            // example, 120 experience against 100 needed shows Train when Idle, or Cancel Train
            // during Workout or WorkoutIdle.
            if (levelUpExp <= assistant.experience)
            {
                if (assistant.assistantState == AssistantState.Idle) view.ShowTrainButton();
                else if (assistant.assistantState == AssistantState.Workout || assistant.assistantState == AssistantState.WorkoutIdle)
                    view.ShowCancelTrainButton();
            }

            UpdateDetailsPanel();
        }

        System.Collections.IEnumerator UpdatePortraitDelayed()
        {
            yield return new WaitForEndOfFrame();
            if (portraitHolder != null)
            {
                // The previous portrait is only deactivated and unlinked, not destroyed, before
                // the provider's portrait replaces it.
                if(portraitObject != null)
                {
                    portraitObject.SetActive(false);
                    portraitObject = null;
                }

                Bounds newBounds;
                GameObject go = characterInteractionProvider.GetPortraitForCharacter(assistant.id, out newBounds);
                if (go != null)
                {
                    // Passing false keeps the portrait's local transform relative to the holder
                    // instead of its world position.
                    go.transform.SetParent(portraitHolder, false);
                    go.SetActive(true);

                    portraitObject = go;
                }
            }
        }


        void UpdateDetailsPanel()
        {
            // Picks the panel by assistant state. Any state not listed throws, so a new
            // AssistantState value needs a case here.
            switch (assistant.assistantState)
            {
                case AssistantState.Idle:
                    view.ShowWorkInfoPanel();

                    int maxClients = logic.GetMaxClients(assistant);

                    // Works on a fixed row of 5 client slots, passing the chosen count and 5 minus
                    // the maximum. For example, a maximum of 3 with 1 chosen passes (5, 1, 2).
                    view.SetClientsCount(5, clientsToHire,
                        5 - maxClients);

                    view.isAddClientButtonEnabled = true;
                    view.isAddClientButtonActive = clientsToHire < maxClients;
                    view.isRemoveClientButtonEnabled = clientsToHire > 0;
                    view.isRewardShowing = false;

                    // The start button is always visible in Idle but can be pressed only when at
                    // least one client is chosen. The description text changes to match.
                    if (clientsToHire > 0)
                    {
                        view.ShowStartWorkButton();
                        view.SetWorkButtonInteraction(true);
                        view.ShowRewardDescriptionText(Loc.Get("assistantDetailsWorkDescriptionAnyClients"));
                    }
                    else
                    {
                        view.ShowStartWorkButton();
                        view.SetWorkButtonInteraction(false);
                        view.ShowRewardDescriptionText(Loc.Get("assistantDetailsWorkDescriptionNoClients"));
                    }
                    break;

                case AssistantState.Workout:
                case AssistantState.WorkoutIdle:
                    view.ShowQuestInfoPanel();
                    var workoutObjectives = assistant.levelUpQuest.objectives.Select(o => o.GetData()).ToList();

                    view.SetQuestInfo(workoutObjectives);
                    break;

                case AssistantState.WorkoutSentenced:
                    view.ShowQuestInfoPanel();
                    var workoutSentencedObjectives = assistant.levelUpQuest.objectives
                        .Select(o => o.GetData()).ToList();

                    view.SetQuestInfo(workoutSentencedObjectives);
                    break;

                // During work the client count comes from the running work data, not from
                // clientsToHire. Editing is disabled, and the reward and collect button are shown.
                case AssistantState.Work:
                case AssistantState.WorkMax:
                    view.isRewardShowing = true;
                    view.ShowWorkInfoPanel();
                    int clientsCount = assistant.workData.trainClientsCount;
                    int maxWorkClients = logic.GetMaxClients(assistant);

                    view.SetClientsCount(5, clientsCount,
                        5 - maxWorkClients);

                    view.isAddClientButtonEnabled = false;
                    view.isRemoveClientButtonEnabled = false;

                    view.SetReward(assistant.workData.rewardCoins, assistant.workData.rewardExpirience);
                    view.HideWorkActionButtons();
                    view.ShowCollectWorkRewardButton();
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
