/*
 * Keeps a quest list with the newest first, since each added quest is inserted at the front, and
 * mirrors adds and removes into a data collection when one is given. On add, each quest's claimed,
 * completed and time-run-out callbacks point at this manager, which forwards them to its public
 * callback fields; those fields must be set before quests fire, or an error is logged and the
 * event is dropped.
 */
using System.Collections.Generic;
using Data.Quests;
using Logic.Core;

namespace Logic.Quests
{
	public abstract class BaseQuestManager<QuestLogicT, QuestDataT> : BaseLogicNested where QuestLogicT : BaseQuestLogic<QuestDataT> where QuestDataT : BaseQuestData
	{
		protected static readonly int 						initialQuestsCapacity = 64;
		protected List<QuestLogicT> 						_quests;

		#region API
		public BaseQuestLogic<QuestDataT>.OnQuestCompleted_Delegate OnQuestCompleted_Callback;
		public BaseQuestLogic<QuestDataT>.OnQuestClaimed_Delegate OnQuestClaimed_Callback;
		public BaseQuestLogic<QuestDataT>.OnTimeRunOut_Delegate OnTimeRunOut_Callback;

		public BaseQuestManager(IGameCore gameCore) : base(gameCore) => _quests = new List<QuestLogicT>(initialQuestsCapacity);

		public List<QuestLogicT> quests {
			get { return _quests; }
		}
		public int UnclaimedQuestsCount() {
			int c = 0;
			foreach (QuestLogicT q in _quests) {
				if (!q.claimed) c++;
			}
			return c;
		}
		public virtual int NewQuests() {
			int c = 0;
			foreach (QuestLogicT q in _quests) {
				if (q.isNew) c++;
			}
			return c;
		}
		#endregion

		public int ActualQuestsCount() {
			int c = 0;
			foreach (QuestLogicT q in _quests) {
				// Counts quests without a timer; quests that carry one are left out.
				if (q.timer == null) c++;
			}
			return c;
		}

		protected virtual void AddQuest(QuestLogicT quest, ICollection<QuestDataT> dataStorage) {
			_quests.Insert(0, quest);
			// A null storage skips mirroring, leaving the quest only in the in-memory list.
			if (dataStorage != null) quest.AddSelfToDataStorage(dataStorage);
			quest.OnQuestClaimed_Callback = OnQuestClaimed;
			quest.OnQuestCompleted_Callback = OnQuestCompleted;
			quest.OnTimeRunOut_Callback = OnTimeRunOut;
		}

		protected void RemoveQuest(QuestLogicT quest, ICollection<QuestDataT> dataStorage) {
			// The callbacks set in AddQuest stay attached, so a removed quest can still call into
			// this manager.
			_quests.Remove(quest);
			if (dataStorage != null) quest.RemoveSelfFromDataStorage(dataStorage);
		}

		#region Quests Callbacks
		protected virtual void OnQuestCompleted(BaseQuestLogic<QuestDataT> quest) {
			if (OnQuestCompleted_Callback != null) OnQuestCompleted_Callback(quest);
			else UnityEngine.Debug.LogError("OnQuestCompletedCallback is NULL");
		}
		protected virtual void OnQuestClaimed(BaseQuestLogic<QuestDataT> quest) {
			if (OnQuestClaimed_Callback != null) OnQuestClaimed_Callback(quest);
			else UnityEngine.Debug.LogError("OnQuestClaimedCallback is NULL");
		}
		protected virtual void OnTimeRunOut(BaseQuestLogic<QuestDataT> quest) {
			if (OnTimeRunOut_Callback != null) OnTimeRunOut_Callback(quest);
			else UnityEngine.Debug.LogError("OnTimeRunOut_Callback is NULL");
		}
		#endregion
	}
}
