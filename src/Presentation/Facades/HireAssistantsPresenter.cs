/*
 * Drives the assistant-hire window. Each time the window is shown, it fetches the hire list from
 * HireAssistantsLogic and fills the view's three item slots with each entry's name, cost,
 * first-skill icon and percentage. It builds each slot's portrait from a temporary assistant
 * created through the logic. Selecting a slot hires the entry at that slot's index and closes the
 * window when hiring succeeds. Temporary assistants are killed before each refresh and when the
 * window hides.
 */
using System.Collections.Generic;
using Bridge;
using Data;
using InspectorHelpers;
using Logic.Facades;
using Logic.Player;
using Presentation.Base;
using Presentation.Providers;
using UnityEngine;
using View.UI;

namespace Presentation.Facades
{
    [BindBridgeInterface(typeof(HireAssistantsLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Hire Assistants")]
    public class HireAssistantsPresenter : BasePresentationFacade<HireAssistantsLogic>
    {
        /// <summary>
        /// Indexed by the integer value of AssistentSkillType, so the slot order here must follow
        /// the enum order.
        /// </summary>
        [ReorderableList(LabelsEnumType = typeof(AssistentSkillType))]
        public Sprite[] assistantSkillTypeIcons;

        /// <summary>
        /// Filled by UpdateView; each view item's idx is an index into this list.
        /// </summary>
        private List<AssistentHireInfo> trainers;

        private HireAssistantsView view
        {
            get { return gui.hireAssistants; }
        }

        [BindBridgeSubscribe]
        void Subscribe(HireAssistantsLogic logic)
        {
            this.logic = logic;
        }

        void Awake()
        {
            view.OnShowHandler.AddListener(UpdateView);
            view.hireItems.OnItemSelected_Callback += OnHireItemSelected;
            view.OnHideHandler.AddListener(() =>
            {
                logic.KillTmpAssistants();                
            });
        }

        private void OnHireItemSelected(HireAssistantsViewItem item)
        {
            // The list is null until the window has been shown once, so a selection before that is
            // ignored.
            if (trainers == null) return;
            var trainerInfo = trainers[item.idx];
            if (logic.Hire(trainerInfo))
                view.Hide();
        }

        private void UpdateView()
        {
            view.hireItems.UpdateItemsCount(3);
            trainers = logic.GetHireList();
            
            // Clears temporary assistants left from a previous show before GetPortraitObject
            // creates new ones for this list.
            logic.KillTmpAssistants();
            
            for (int i = 0; i < trainers.Count; i++)
            {
                var item = view.hireItems[i];
                var trainerInfo = trainers[i];

                item.idx = i;
                item.assistantName = Loc.Get(trainerInfo.locName);
                item.hireCost = trainerInfo.hireCost;
                
                var firstSkill = logic.GetFirstSkill(trainerInfo);
                
                item.skillIcon =  GetIconForAssistantSkill(firstSkill);
                item.skillAmount = $"{firstSkill.effectAmount}%";

                GameObject portraitObject = GetPortraitObject(trainerInfo);
                item.SetPortrait(portraitObject);
            }
        }

        /// <summary>
        /// Creates a temporary assistant through the logic and finds its actor by the returned id,
        /// using the ICharacterInteractionProvider on this GameObject. The actor is hidden so only
        /// its portrait object is used; the bounds output is discarded.
        /// </summary>
        private GameObject GetPortraitObject(AssistentHireInfo trainerInfo)
        {
            int assistantTmpId = logic.CreateAssistantTmp(trainerInfo);
            var provider = GetComponent<ICharacterInteractionProvider>();
            var characterActor = provider.GetCharacterActor(assistantTmpId);
            characterActor.SetDisplayMode(View.Actors.DisplayMode.Hidden);

            Bounds bounds;
            return characterActor.GetPortraitObject(out bounds);
        }

        public Sprite GetIconForAssistantSkill(AssistentSkillInfo assistantSkillInfo)
        {
            int assistantSkillTypeIndex = (int) assistantSkillInfo.effectType;
            // An enum value past the end of the array gives no icon; for example, with 4 sprites
            // an effectType of 4 returns null.
            if (assistantSkillTypeIndex >= assistantSkillTypeIcons.Length)
                return null;
            return assistantSkillTypeIcons[assistantSkillTypeIndex];
        }
    }
}
