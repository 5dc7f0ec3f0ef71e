using System;
using System.Collections.Generic;
using Core.EventSystem;
using Core.Timer;
using Data.Quests;

namespace Logic.Quests
{
    /// <summary>
    /// A quest over its saved data: progress in steps up to a goal, completed once when the goal
    /// is reached, claimed once after that, and an optional timer ticked every frame while it
    /// runs. The owner learns of each of these through the settable callbacks.
    /// </summary>
    /// <typeparam name="TData">Type of quest own data</typeparam>
    public abstract class BaseQuestLogic<TData> : IBaseQuestLogicTime where TData : BaseQuestData
    {
        public delegate void OnQuestCompleted_Delegate(BaseQuestLogic<TData> quest);
        public delegate void OnQuestClaimed_Delegate(BaseQuestLogic<TData> quest);
        public delegate void OnTimeRunOut_Delegate(BaseQuestLogic<TData> quest);

        public OnQuestCompleted_Delegate OnQuestCompleted_Callback;
        public OnQuestClaimed_Delegate OnQuestClaimed_Callback;
        public OnTimeRunOut_Delegate OnTimeRunOut_Callback;

        readonly TData _data;
        bool timeUpdateSubscribed;

        public BaseQuestLogic(TData data)
        {
            _data = data;
        }

        public TData data
        {
            get { return _data; }
        }

        #region Progress
        public virtual QuestReward reward
        {
            get { return new QuestReward(); }
        }

        /// <summary>
        /// A plain quest is one step.
        /// </summary>
        public virtual int iterationsGoal
        {
            get { return 1; }
        }

        public virtual int iterationsDone
        {
            get { return data.iterationsDone; }
        }

        public bool completed
        {
            get { return iterationsDone >= iterationsGoal; }
        }

        public bool claimed
        {
            get { return data.claimed; }
        }

        public bool isNew
        {
            get { return data.isNew; }
        }

        public QuestType type
        {
            get { return data.type; }
        }

        public TimerFloat timer
        {
            get { return data.timer; }
        }

        /// <summary>
        /// The timer's remaining time as text, empty while no timer runs.
        /// </summary>
        public string refreshTime
        {
            get { return data.GetTime(); }
        }

        /// <summary>
        /// "done/goal", done never shown above the goal: 3 of 5 reads "3/5".
        /// </summary>
        public virtual string progress
        {
            get { return string.Format("{0}/{1}", Math.Min(iterationsDone, iterationsGoal), iterationsGoal); }
        }

        /// <summary>
        /// Completed once the goal is reached; before that New until the player has seen it.
        /// </summary>
        public virtual QuestStage questStage
        {
            get
            {
                if (completed)
                    return QuestStage.Completed;
                return isNew ? QuestStage.New : QuestStage.InProgress;
            }
        }

        public void WasSeen()
        {
            data.isNew = false;
        }

        /// <summary>
        /// One step of progress. The step that reaches the goal reports the completion; steps on a
        /// quest already at its goal change nothing, so the completion is reported once.
        /// </summary>
        protected void CompleteStep()
        {
            if (data.iterationsDone >= iterationsGoal)
                return;

            data.iterationsDone++;

            if (data.iterationsDone >= iterationsGoal)
                OnCompleted();
        }

        protected virtual void OnCompleted()
        {
            if (OnQuestCompleted_Callback != null)
                OnQuestCompleted_Callback(this);
        }

        /// <summary>
        /// Claims a completed quest once: the claimed flag is set before the callback runs, so
        /// whoever the callback reaches already sees it claimed. False when not completed or
        /// already claimed.
        /// </summary>
        public virtual bool Claim()
        {
            if (!completed || claimed)
                return false;

            data.claimed = true;
            data.isNew = false;

            if (OnQuestClaimed_Callback != null)
                OnQuestClaimed_Callback(this);

            return true;
        }
        #endregion

        #region Data storage
        public void AddSelfToDataStorage(ICollection<TData> dataStorage)
        {
            if (!dataStorage.Contains(data))
                dataStorage.Add(data);
        }

        public void RemoveSelfFromDataStorage(ICollection<TData> dataStorage)
        {
            dataStorage.Remove(data);
        }
        #endregion

        #region Timer
        /// <summary>
        /// Starts a new timer of that many seconds and has it ticked every frame.
        /// </summary>
        protected void StartTimer(float seconds)
        {
            data.timer = new TimerFloat(seconds);
            SubscribeTimeUpdate();
        }

        /// <summary>
        /// Has the running timer (a restored one too) ticked every frame; nothing without a timer.
        /// </summary>
        public void SubscribeTimeUpdate()
        {
            if (timeUpdateSubscribed || data.timer == null)
                return;

            timeUpdateSubscribed = true;
            StaticEvent<QuestsEvents.SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        public void UnSubscribeTimeUpdate()
        {
            if (!timeUpdateSubscribed)
                return;

            timeUpdateSubscribed = false;
            StaticEvent<QuestsEvents.UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Send(this);
        }

        /// <summary>
        /// Per-frame tick: once the timer has run out the ticks stop and the run-out is reported,
        /// once.
        /// </summary>
        void IBaseQuestLogicTime.UpdateTime()
        {
            if (!timeUpdateSubscribed || data.timer == null || data.timer.secondsToFinish > 0)
                return;

            UnSubscribeTimeUpdate();
            OnTimeRunOut();
        }

        protected virtual void OnTimeRunOut()
        {
            if (OnTimeRunOut_Callback != null)
                OnTimeRunOut_Callback(this);
        }
        #endregion
    }
}
