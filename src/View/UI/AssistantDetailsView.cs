/*
 * Pushes an assistant's data into a UIGenericView hierarchy, finding every element by child name.
 * The work and quest sub-panels are looked up from genericView on each use, and the Show methods
 * turn one on and the other off. Awake routes each button to its event through Raise, so a click
 * with no subscribers does nothing. The objectives list is built on the first SetQuestInfo and
 * reused after that. The data properties only have setters, so the view keeps no copy of what it
 * shows.
 */
using System;
using System.Collections.Generic;
using Core.Assets;
using Data.Quests;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Details window of an assistant: portrait ("portraitHolder"), name, level, skill and
    /// experience; the work panel (clients to take, reward, start and collect buttons) or the
    /// workout panel (level-up objectives and the level-up button); train and cancel-train
    /// buttons. Each button raises its handler event.
    /// </summary>
    public class AssistantDetailsView : UIBaseView
    {
        /// <summary>
        /// Each event is raised by the button wired to it in Awake; Raise skips it when nothing has
        /// subscribed.
        /// </summary>
        public event Action addClientHandler;
        public event Action removeClientHandler;
        public event Action startWorkHandler;
        public event Action collectWorkRewardHandler;
        public event Action assistantTrainHandler;
        public event Action assistantCancelTrainHandler;
        public event Action levelUpHandler;

        /// <summary>
        /// How many client slots the work panel shows.
        /// </summary>
        public int clientSlotsCount = 5;

        /// <summary>
        /// Null until objectivesList is first read, then holds the single list for this view.
        /// </summary>
        private AssistantDetailsObjectiveList _objectivesList;

        public string assistantName
        {
            set { genericView.SetText("assistantName", value); }
        }

        public int assistantLevel
        {
            set { genericView.SetText("assistantLevel", value.ToString()); }
        }

        public int assistantSkillAmount
        {
            // The value is shown unscaled with a percent sign, so 75 becomes "75%".
            set { genericView.SetText("assistantSkillAmount", value + "%"); }
        }

        public Sprite assistantSkillIcon
        {
            set { genericView.SetSprite("assistantSkillIcon", value); }
        }

        public bool isAddClientButtonEnabled
        {
            set { workPanel.GetComponent<Button>("btnAddClient").interactable = value; }
        }

        /// <summary>
        /// Unlike the Enabled setter above, this hides the button's whole object instead of greying
        /// it out.
        /// </summary>
        public bool isAddClientButtonActive
        {
            set { workPanel.SetActive("btnAddClient", value); }
        }

        public bool isRemoveClientButtonEnabled
        {
            set { workPanel.GetComponent<Button>("btnRemoveClient").interactable = value; }
        }

        public bool isRewardShowing
        {
            set { workPanel.SetActive("reward", value); }
        }

        /// <summary>
        /// Looked up on every access rather than cached, so each call resolves "workInfoPanel"
        /// again.
        /// </summary>
        private UIGenericView workPanel
        {
            get { return genericView.GetComponent<UIGenericView>("workInfoPanel"); }
        }

        private UIGenericView questPanel
        {
            get { return genericView.GetComponent<UIGenericView>("questInfoPanel"); }
        }

        private AssistantDetailsObjectiveList objectivesList
        {
            get
            {
                // Built once under the quest panel's "objectives" transform with a null GameObject
                // argument; later reads return the same list.
                if (_objectivesList == null)
                    _objectivesList = UIViewSubListFactory<AssistantDetailsObjectiveList, AssistantDetailsObjectiveItem>.CreateUiList(questPanel.GetTransform("objectives"), (GameObject)null);
                return _objectivesList;
            }
        }

        private void Awake()
        {
            BindCloseButton();
            genericView.GetTransform("portraitHolder");
            // Each lambda reads the event when the button is clicked, so handlers added after
            // Awake are still called.
            genericView.SetButtonCallback("btnTrain", () => Raise(assistantTrainHandler));
            genericView.SetButtonCallback("btnCancelTrain", () => Raise(assistantCancelTrainHandler));
            workPanel.SetButtonCallback("btnAddClient", () => Raise(addClientHandler));
            workPanel.SetButtonCallback("btnRemoveClient", () => Raise(removeClientHandler));
            workPanel.SetButtonCallback("btnStartWork", () => Raise(startWorkHandler));
            workPanel.SetButtonCallback("btnCollect", () => Raise(collectWorkRewardHandler));
            questPanel.SetButtonCallback("btnLevelUp", () => Raise(levelUpHandler));
        }

        public void SetExperienceRatio(int experience, int levelUpExperience)
        {
            genericView.SetText("experience", experience + "/" + levelUpExperience);
            // Text shows the raw numbers while the bar is clamped to 0..1: 30/120 fills 0.25 and
            // 150/120 fills 1. A levelUpExperience of 0 or less shows a full bar and avoids
            // dividing by zero.
            genericView.GetComponent<Slider>("experienceBar").value = levelUpExperience > 0 ? Mathf.Clamp01((float)experience / levelUpExperience) : 1f;
        }

        public void HideDetailPanels()
        {
            workPanel.gameObject.SetActive(false);
            questPanel.gameObject.SetActive(false);
        }

        public void HideAssistantInfoButtons()
        {
            genericView.SetActive("btnTrain", false);
            genericView.SetActive("btnCancelTrain", false);
        }

        public void ShowTrainButton()
        {
            genericView.SetActive("btnTrain", true);
        }

        public void ShowCancelTrainButton()
        {
            genericView.SetActive("btnCancelTrain", true);
        }

        public void ShowWorkInfoPanel()
        {
            workPanel.gameObject.SetActive(true);
            questPanel.gameObject.SetActive(false);
        }

        public void ShowQuestInfoPanel()
        {
            questPanel.gameObject.SetActive(true);
            workPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Slot i shows taken (i below selected), free, or locked (the last locked slots).
        /// </summary>
        public void SetClientsCount(int total, int selected, int locked)
        {
            // With total 5, selected 2 and locked 1, the text reads "2/4", slots 0 and 1 are
            // taken, 2 and 3 are free and 4 is locked. Max keeps the count from going below zero
            // when locked exceeds total.
            workPanel.SetText("clients", selected + "/" + Mathf.Max(0, total - locked));
            // Only the first clientSlotsCount slots are touched; slots from total upward are
            // hidden.
            for (int i = 0; i < clientSlotsCount; i++)
            {
                bool exists = i < total;
                workPanel.SetActive("clientSlot" + i, exists);
                if (!exists)
                    continue;
                UIGenericView slot = workPanel.GetComponent<UIGenericView>("clientSlot" + i);
                slot.SetActive("taken", i < selected);
                // The taken and locked marks are set independently of each other.
                slot.SetActive("locked", i >= total - locked);
            }
        }

        /// <summary>
        /// The start button takes the place of the collect button.
        /// </summary>
        public void ShowStartWorkButton()
        {
            // ShowCollectWorkRewardButton does not hide the start button in turn, so
            // HideWorkActionButtons clears start, collect and the reward text before either is
            // shown.
            workPanel.SetActive("btnCollect", false);
            workPanel.SetActive("btnStartWork", true);
        }

        public void SetWorkButtonInteraction(bool value)
        {
            workPanel.GetComponent<Button>("btnStartWork").interactable = value;
        }

        public void ShowRewardDescriptionText(string text)
        {
            workPanel.SetText("rewardDescription", text);
            workPanel.SetActive("rewardDescription", true);
        }

        public void SetQuestInfo(List<VisitorQuestObjectiveData> objectives)
        {
            GUICollections collections = SingletonResource<GUICollections>.instance;
            // Resizes the list to one item per objective before the items are read by index.
            objectivesList.UpdateItemsCount(objectives.Count);
            for (int i = 0; i < objectives.Count; i++)
            {
                VisitorQuestObjectiveData data = objectives[i];
                AssistantDetailsObjectiveItem item = objectivesList[i];
                item.idx = i;
                // A known exercise takes its icon from the exercise sprites and its own tier.
                // Otherwise the exercise type's icon comes from the state sprites, and tier -1
                // fails the tier setter's range check, which hides the tier mark.
                if (data.exercise != null)
                {
                    item.exerciseIcon = SpriteAt(collections.exerciseSpritesList.array, data.exercise.icon);
                    item.tier = data.exercise.tier;
                }
                else
                {
                    item.exerciseIcon = SpriteAt(collections.stateSpritesList.array, GUICollections.GetIconIdxForExerciseType(data.exerciseType));
                    item.tier = -1;
                }
                // An objective at 3 of 5 shows "3/5" with no done mark; at 5 of 5 or 6 of 5 it
                // shows the done mark and an empty count.
                bool done = data.iterationsDone >= data.iterationsGoal;
                item.isCompleted = done;
                item.countTxt = done ? string.Empty : string.Format("{0}/{1}", data.iterationsDone, data.iterationsGoal);
            }
        }

        public void SetReward(int coins, int experience)
        {
            UIGenericView reward = workPanel.GetComponent<UIGenericView>("reward");
            reward.SetText("coins", coins.ToString());
            reward.SetText("experience", experience.ToString());
        }

        public void HideWorkActionButtons()
        {
            workPanel.SetActive("btnStartWork", false);
            workPanel.SetActive("btnCollect", false);
            workPanel.SetActive("rewardDescription", false);
        }

        public void ShowCollectWorkRewardButton()
        {
            workPanel.SetActive("btnCollect", true);
        }

        /// <summary>
        /// A null array or an index outside it gives a null sprite instead of an exception.
        /// </summary>
        private static Sprite SpriteAt(Sprite[] sprites, int index)
        {
            return sprites != null && index >= 0 && index < sprites.Length ? sprites[index] : null;
        }

        private static void Raise(Action handler)
        {
            if (handler != null)
                handler();
        }
    }
}
