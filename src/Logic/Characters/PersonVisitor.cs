/*
 * Defines a visitor whose behaviour follows an attached VisitorQuestLogic. The constructor copies
 * the visitor's name into the quest, and equipment permission, quest stage and the current
 * objective are all read from that quest. Quit and Kick both call Leave and then drop the quest
 * reference. Quit also removes the quest from the game's visitor quest list, while Kick notifies
 * the quest instead.
 */
using Core.EventSystem;
using Data.Person;
using Data.Person.Info;
using Data.Quests;
using Data.Room;
using Logic.Characters.Tasks;
using Logic.Quests;

namespace Logic.Characters {
	public class PersonVisitor : Person, IPersonInfo, IPersonVisitorInfo {
		public static readonly string visitorSpawnRoomZoneName = "visitor_spawn";
        public static readonly string visitorDespawnRoomZoneName = "visitor_despawn";
        public static readonly string visitorLobbyRoomZoneName = "visitor_lobby";
        /// <summary>
        /// Visitors idle anywhere in the room, using the same whole-room destination as passers-by.
        /// </summary>
        public static readonly string visitorIdleZoneName = CharacterDestination.wholeRoom;

        public PersonVisitor(IPersonManager personManager, PersonVisitorData personVisitorData, VisitorQuestLogic visitorQuestLogic) : base(personManager, personVisitorData) {
			visitorQuest = visitorQuestLogic;
			if (visitorQuest != null) {
				visitorQuest.visitorName = data.name;
			}
		}

		public VisitorQuestData visitorQuestData => ((PersonVisitorData)data).visitorQuestData;

		public override string spawnRoomZoneName => visitorSpawnRoomZoneName;
        public override string despawnRoomZoneName => visitorDespawnRoomZoneName;
        public override string lobbyRoomZoneName => visitorLobbyRoomZoneName;
        public override string idleZoneName => visitorIdleZoneName;

        public VisitorQuestLogic visitorQuest { get; protected set; }
		/// <summary>
		/// True when idle and able to take a task, or when the exercise is complete and the quest
		/// reward type is BecameSportsmen.
		/// </summary>
		public bool canQuit => (data.state == PersonState.Idle && canSetTask) || (data.state == PersonState.ExerciseComplete && visitorQuest.reward.rewardType == QuestRewardType.BecameSportsmen);

        /// <summary>
        /// The null-conditional returns null when the quest has no current objective.
        /// </summary>
        public VisitorQuestType? GetVisitorQuestCurrentObjectiveType() => visitorQuest.currentObjective?.type;

        public VisitorQuestObjectiveData GetVisitorQuestCurrentObjectiveData() => visitorQuest.currentObjective?.GetData();

        public void Quit() {
			Leave();
			personManager.gameCore.quests.visitorQuests.RemoveQuest(visitorQuest);
			visitorQuest = null;
		}

		public void Kick() {
			Leave();
			visitorQuest.OnVisitorKick();
			visitorQuest = null;
		}

		public override bool CanUseEquipment(Estate.Equipment equipment, int tier) {
			return visitorQuest.CanUseEquipment(equipment.data.estateType, tier);
		}

		/// <summary>
		/// Returns null once the quest reference has been cleared by Quit or Kick.
		/// </summary>
		public override QuestStage? GetQuestStage() {
			return visitorQuest?.questStage;
		}

		public override void OnStateChanged(PersonState oldState, PersonState newState) {
			if(newState != PersonState.Idle) {
				personManager.DeselectCharacterIfSelectedRequest(id);
			}
		}
	}
}
