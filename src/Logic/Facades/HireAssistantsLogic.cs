/*
 * Backs the hire screen. It lists hire entries from the data tables, charges the hire cost and
 * then creates the assistant, building its look from the hire entry. It also creates preview
 * characters with the same look. Their ids are kept in tmpAssistants until KillTmpAssistants asks
 * for each one to be removed and schedules a save.
 */
using Bridge;
using Data;
using System.Linq;
using Data.Person;
using UnityEngine;
using System.Collections.Generic;
using Core.Analytics;
using Logic.Serialization;

namespace Logic.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Hire Assistants")]
    [BindBridgeInterface(typeof(Presentation.Facades.HireAssistantsPresenter))]
    public class HireAssistantsLogic : BaseLogicFacade
    {
        /// <summary>
        /// Holds the ids of the preview characters made by CreateAssistantTmp, in creation order,
        /// until KillTmpAssistants empties it.
        /// </summary>
        private readonly List<int> tmpAssistants = new List<int>();

        public List<AssistentHireInfo> GetHireList()
        {
            // ToList builds a new list, so changes the caller makes do not touch the table.
            return DataTables.instance.assistentHireInfos.ToList();
        }

        public bool Hire(AssistentHireInfo assistantHireInfo)
        {
            // If the money cannot be spent, the method returns false and creates no assistant.
            if (!playerProfile.SpendMoney(assistantHireInfo.hireCost, new Analytics.MoneyInfo("Assistant", assistantHireInfo.locName), false)) return false;
            assistants.CreateAssistant(assistantHireInfo, GetAppearance(assistantHireInfo), new Analytics.MoneyInfo("Assistant", assistantHireInfo.locName), Loc.Get(assistantHireInfo.locName));
            return true;
        }

        public AssistentSkillInfo GetFirstSkill(AssistentHireInfo trainer)
        {
            // Returns the first skill in table order whose effect type the trainer has, or null if
            // there is none.
            return DataTables.instance.assistentSkillInfos.FirstOrDefault(i => trainer.mySkillTypes.Contains(i.effectType));
        }

        private PersonAppearance GetAppearance(AssistentHireInfo trainer)
        {
            // The three body parts are reached by casting PartType to an int index, so Legs, Torso
            // and Head must map to 0 through 2. Only the torso and legs get a costume; the head
            // gets only a mesh.
            var appearance = new PersonAppearance
            {
                gender = trainer.gender,
                bodyType = PersonAppearance.BodyType.Strong,
                race = trainer.race,
                viewType = PersonAppearance.ViewType.Gym,
                visibleMood = PersonAppearance.VisibleMood.Good,
                bodyParts = new[]
                {
                    new PersonAppearance.BodyPart(),
                    new PersonAppearance.BodyPart(),
                    new PersonAppearance.BodyPart()
                }
            };
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].meshIdx = trainer.bodyPartLegsId;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].meshIdx = trainer.bodyPartTorsoId;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Head].meshIdx = trainer.bodyPartHeadId;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].clothesIdx = trainer.costumeTorsoId;
            appearance.bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].clothesIdx = trainer.costumeLegsId;
            return appearance;
        }

        public int CreateAssistantTmp(AssistentHireInfo trainerInfo)
        {
            PersonAppearance appearance = GetAppearance(trainerInfo);
            int id = gameCore.personManager.CreateTmpAssistant(appearance);
            tmpAssistants.Add(id);
            return id;
        }
        
        public void KillTmpAssistants()
        {
            // Only asks for removal; the ids are dropped from tracking whether or not the requests
            // succeed.
            foreach (int id in tmpAssistants)
                gameCore.personManager.KillCharacterRequest(id);

            tmpAssistants.Clear();
            // Saves on this frame, so the saved game reflects the removal requests.
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }
    }
}
