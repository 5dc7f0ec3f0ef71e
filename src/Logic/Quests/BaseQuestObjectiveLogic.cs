using System;
using Data.Quests;

namespace Logic.Quests
{
    /// <summary>
    /// One goal of a quest over its saved data: steps counted up to the goal, never past it, and
    /// the owner told once when the goal is reached.
    /// </summary>
    /// <typeparam name="TData">Type of objective data</typeparam>
    public abstract class BaseQuestObjectiveLogic<TData> where TData : BaseQuestObjectiveData
    {
        public delegate void OnObjectiveCompleted_Delegate(BaseQuestObjectiveLogic<TData> objective);

        /// <summary>
        /// Set by the quest that holds this objective.
        /// </summary>
        public OnObjectiveCompleted_Delegate OnObjectiveCompletedCallback;

        readonly TData _data;

        public BaseQuestObjectiveLogic(TData data)
        {
            _data = data;
        }

        protected TData data
        {
            get { return _data; }
        }

        public TData GetData()
        {
            return _data;
        }

        public virtual int iterationsGoal
        {
            get { return data.iterationsGoal; }
        }

        public int iterationsDone
        {
            get { return data.iterationsDone; }
        }

        public bool completed
        {
            get { return iterationsDone >= iterationsGoal; }
        }

        public virtual QuestReward reward
        {
            get { return new QuestReward(); }
        }

        /// <summary>
        /// Adds steps, stopping at the goal: 2 done of 3 plus 5 steps gives 3. The call that
        /// reaches the goal tells the quest; calls on a completed objective do nothing.
        /// </summary>
        public void CompleteSteps(int steps)
        {
            if (steps <= 0 || completed)
                return;

            data.iterationsDone = Math.Min(data.iterationsDone + steps, iterationsGoal);

            if (completed && OnObjectiveCompletedCallback != null)
                OnObjectiveCompletedCallback(this);
        }
    }
}
