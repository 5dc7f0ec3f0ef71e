using System;
using System.Collections.Generic;
using Data.Quests;
using Logic.Core;
using System.Linq;

namespace Logic.Quests
{
	/// <summary>
	/// Base quest logic with objectives. Objectives are the goals you need to complete this quest, either consequentially or in any other order. 
	/// </summary>
	/// <typeparam name="QuestDataT">Type of quest own data</typeparam>
	/// <typeparam name="QuestObjectiveLogicT">Type of objective logic</typeparam>
	/// <typeparam name="QuestObjectiveDataT">Type of objective data</typeparam>
	public abstract class BaseQuestLogicWithObjectives<QuestDataT, QuestObjectiveLogicT, QuestObjectiveDataT> : BaseQuestLogic<QuestDataT> 
		where QuestDataT : BaseQuestData 
		where QuestObjectiveLogicT : BaseQuestObjectiveLogic<QuestObjectiveDataT> 
		where QuestObjectiveDataT : BaseQuestObjectiveData
	{
		/// <summary>
		/// Set by the objective completion callback, so it stays null until an objective reports
		/// completion through it.
		/// </summary>
		QuestObjectiveLogicT							_lastCompletedObjective;

		protected List<QuestObjectiveLogicT>			_objectives = new List<QuestObjectiveLogicT>();

		public BaseQuestLogicWithObjectives(QuestDataT data)
			: base(data)
		{
		}

		#region Overrides
		/// <summary>
		/// Built fresh on every read, so the totals always reflect the current objectives; nothing
		/// is cached.
		/// </summary>
		public override QuestReward reward { 
			get{ return new QuestReward(){ rewardType = GetRewardType(), experience = GetRewardExp(), coins = GetRewardCoins() }; } 
		}

		/// <summary>
		/// The quest counts one iteration per objective, so progress reads as objectives completed
		/// out of the objective count.
		/// </summary>
		public override int iterationsGoal {
			get { return objectivesCount; }
		}
		public override int iterationsDone {
			get { return objectivesCompleted; }
		}
		#endregion

		#region Objectives API
		/// <summary>
		/// Gets the objectives count.
		/// </summary>
		/// <value>The objectives count.</value>
		public int objectivesCount {
			get { return _objectives.Count; }
		}

		/// <summary>
		/// Gets the objectives completed.
		/// </summary>
		/// <value>The objectives completed.</value>
		public int objectivesCompleted {
			get { return GetObjectivesCompleted(); }
		}

		/// <summary>
		/// Gets all objectives.
		/// </summary>
		/// <value>The objectives.</value>
		public List<QuestObjectiveLogicT> objectives {
			get { return this._objectives; }
		}

		/// <summary>
		/// Adds the objective to the list of the objectives in this quest
		/// </summary>
		/// <param name="objective">Objective.</param>
		protected void AddObjective(QuestObjectiveLogicT objective) {
			// Hooking the callback before adding means every objective in the list reports its
			// completion to this quest.
			objective.OnObjectiveCompletedCallback = OnObjectiveCompleted;
			this._objectives.Add(objective);
		}

		/// <summary>
		/// Gets the reward coins.
		/// </summary>
		/// <returns>The reward coins count.</returns>
		int GetRewardCoins() {
			int s = 0;
			// Coins are the plain sum over objectives, for example 10, 0 and 25 give 35; with no
			// objectives the sum is 0.
			foreach (QuestObjectiveLogicT o in this._objectives) s += o.reward.coins;
			return s;
		}

		/// <summary>
		/// Gets the reward exp.
		/// </summary>
		/// <returns>The reward experience count.</returns>
		int GetRewardExp() {
			int s = 0;
			foreach (QuestObjectiveLogicT o in this._objectives) s += o.reward.experience;
			return s;
		}

		/// <summary>
		/// Gets the type of the reward.
		/// </summary>
		/// <returns>The reward type.</returns>
		protected QuestRewardType GetRewardType() {
			// One objective rewarding BecameSportsmen makes the whole quest reward
			// BecameSportsmen; otherwise it is Standart.
			return this._objectives.Any((QuestObjectiveLogicT o) => o.reward.rewardType == QuestRewardType.BecameSportsmen) ? QuestRewardType.BecameSportsmen : QuestRewardType.Standart;
		}

		/// <summary>
		/// Gets the current objective.
		/// </summary>
		/// <value>Current objective or null if all objectives are completed.</value>
		public QuestObjectiveLogicT currentObjective {
			// Returns the first incomplete objective in list order, so objectives added earlier
			// take precedence.
			get {
				foreach (QuestObjectiveLogicT o in this._objectives) {
					if (!o.completed) return o;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the last completed objective.
		/// </summary>
		/// <value>The last completed objective.</value>
		public QuestObjectiveLogicT lastCompletedObjective {
			get 
			{ 
				// When the quest is completed but no objective callback ever ran, the first
				// objective stands in; this throws if the list is empty.
				return this._lastCompletedObjective ?? (completed ? objectives[0] : null); 
			}
		}
		#endregion

		#region Objectives Callbacks
		/// <summary>
		/// Callback called when some quest's objective is completed
		/// </summary>
		/// <param name="quest">The quest completed objective.</param>
		public void OnObjectiveCompleted(BaseQuestObjectiveLogic<QuestObjectiveDataT> quest) {
			// CompleteStep runs before the field is updated, so anything it triggers still sees
			// the previous last completed objective.
			CompleteStep();
			this._lastCompletedObjective = (QuestObjectiveLogicT)quest;
		}
		#endregion
		#region private
		int GetObjectivesCompleted() {
			int counter = 0;
			foreach (QuestObjectiveLogicT o in objectives) {
				if (o.completed) counter++;
			}
			return counter;
		}
		#endregion
	}
}
