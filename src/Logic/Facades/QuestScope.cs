using System;
using System.Collections.Generic;
using Data.Quests;
using Logic.Quests;

namespace Logic.Facades
{
	/// <summary>
	/// Holds a list of quest logics and forwards each quest's completed and claimed callbacks to
	/// this scope's own delegates.
	/// </summary>
	public class QuestScope<TQuestLogic, TQuestData> where TQuestLogic : BaseQuestLogic<TQuestData> where TQuestData : BaseQuestData
	{
		/// <summary>
		/// Starts as a no-op delegate, so the forwarding lambdas can invoke it without a null
		/// check. Reassigning it to null would make them throw.
		/// </summary>
		public BaseQuestLogic<TQuestData>.OnQuestCompleted_Delegate onQuestCompleted = new BaseQuestLogic<TQuestData>.OnQuestCompleted_Delegate(delegate(BaseQuestLogic<TQuestData> a)
		{
		});

		public BaseQuestLogic<TQuestData>.OnQuestClaimed_Delegate onQuestClaimed = new BaseQuestLogic<TQuestData>.OnQuestClaimed_Delegate(delegate(BaseQuestLogic<TQuestData> a)
		{
		});

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly List<TQuestLogic> _quests;

		protected List<TQuestLogic> quests
		{
			get
			{
				return _quests;
			}
		}

		public QuestScope()
		{
			this._quests = new List<TQuestLogic>();
		}

		public void AddQuest(TQuestLogic quest)
		{
			this.quests.Add(quest);
			// This overwrites any callback the quest already had, so a quest reports only to the
			// last scope it was added to.
			quest.OnQuestCompleted_Callback = delegate(BaseQuestLogic<TQuestData> d)
			{
				this.onQuestCompleted(d);
			};
			quest.OnQuestClaimed_Callback = delegate(BaseQuestLogic<TQuestData> d)
			{
				this.onQuestClaimed(d);
			};
		}

		public void RemoveQuest(TQuestLogic quest)
		{
			// Removing a quest does not detach its callbacks, so it still reports to this scope.
			this.quests.Remove(quest);
		}

		public void Clear()
		{
			this.quests.Clear();
		}

		/// <summary>
		/// An out-of-range index returns default (null for reference types) instead of throwing.
		/// </summary>
		public TQuestLogic GetQuest(int index)
		{
			if (!(index >= 0) || index >= this.quests.Count)
			{
				return default(TQuestLogic);
			}
			return this.quests[index];
		}

		/// <summary>
		/// Returns the live list, not a copy, so callers that change it change the scope.
		/// </summary>
		public List<TQuestLogic> GetQuestList()
		{
			return this.quests;
		}
	}
}
