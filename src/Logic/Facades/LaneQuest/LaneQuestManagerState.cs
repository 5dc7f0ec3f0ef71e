/*
 * Base class for the lane quest manager states. A concrete state fills persistentData in Start and
 * rebuilds a LaneQuestLogic from it through LoadQuestFromPersistent. Assigning that logic raises
 * onQuestLogicUpdated. onStateCompleted is raised by subclasses, or by FastForwardTimer when the
 * stored state timer drops to one second or less. Rewards for new quests come from
 * GenerateQuestDataFromObjectives, which prices objectives by sportsman coin costs. Coroutines run
 * on a GameObject that is created the first time one is needed.
 */
using Data;
using Data.Person;
using Data.PlayerProfile;
using Logic.Core;
using Logic.Quests;
using Logic.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Logic.Facades.LaneQuest
{
  public abstract class LaneQuestManagerState
  {
    protected static readonly string[] QuestTypeIds = new string[5]
    {
      "LaneQuestLocalEvent",
      "LaneQuestCityEvent",
      "LaneQuestCountryEvent",
      "LaneQuestContinentalEvent",
      "LaneQuestWorldEvent"
    };
    private readonly string defaultDebugStateName;
    protected readonly IGameCore gameCore;
    private LaneQuestLogic laneQuestLogicBuffer;
    private MonoBehaviour coroutinerInstance;

    protected LaneQuestManagerState(IGameCore gameCore)
    {
      this.gameCore = gameCore;
      this.defaultDebugStateName = "AHTUNG: wrong lane quest manager state!";
      this.onStateCompleted = new SimpleEvent();
      this.onQuestLogicUpdated = new SimpleEvent();
    }

    public virtual string debugStateName
    {
      get
      {
        return this.defaultDebugStateName;
      }
    }

    public UnityEvent onStateCompleted { get; private set; }

    public UnityEvent onQuestLogicUpdated { get; private set; }

    /// <summary>
    /// The setter raises onQuestLogicUpdated on every assignment, including null, so subscribers
    /// should re-read this property rather than cache it.
    /// </summary>
    public LaneQuestLogic laneQuestLogic
    {
      get
      {
        return this.laneQuestLogicBuffer;
      }
      protected set
      {
        this.laneQuestLogicBuffer = value;
        this.onQuestLogicUpdated.Invoke();
      }
    }

    public LaneQuestManager.LaneQuestPersistentData persistentData { get; protected set; }

    private MonoBehaviour coroutiner
    {
      get
      {
        // The lock keeps concurrent first accesses from creating two host objects. Unity's
        // overloaded == treats a destroyed component as null, so a destroyed host is recreated on
        // the next access.
        lock (this)
        {
          if (this.coroutinerInstance == null)
          {
            GameObject gameObject = new GameObject("~LaneQuestsCoroutiner");
            this.coroutinerInstance = gameObject.AddComponent<LaneQuestManagerState.CoroutinerDummyBehaviour>();
          }
          return this.coroutinerInstance;
        }
      }
    }

    /// <summary>
    /// The base version only schedules a save for this frame. Overrides build persistentData and
    /// load the quest before calling it, so the save captures the new state.
    /// </summary>
    public virtual void Start(LaneQuestManager.LaneQuestPersistentData oldData)
    {
      this.gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
    }

    public virtual void Release()
    {
    }

    protected virtual SportLaneQuestData GenerateQuestDataFromObjectives(
      List<Data.SportObjectiveData> objectives)
    {
      List<SportQuestReward> sportQuestRewardList = new List<SportQuestReward>();
      // Only resources that are not disabled and are flagged as lane quest rewards are candidates.
      // At least one must exist for the random pick below.
      var source = DataTables.instance.balanceData.Storage.Resources.Where(x => !x.Value.disabled && x.Value.availableAsSportLaneQuestReward);
      ResourceType[] array = source.Select(x => x.Key).ToArray();
      // Coins are summed over the sportsman types named in the objectives, as each type's total
      // iterationsGoal times its coin cost. For example, goals of 2 and 3 for a type costing 10
      // give 50 coins.
      int coins = DataTables.instance.sportsmen
        .Where(p => objectives.Any(o => o.sportsmanType == p.Key))
        .Select(p => new
        {
          sportsmanType = p.Key,
          cost = p.Value.coins,
          goalCount = objectives.Sum(o => o.sportsmanType != p.Key ? 0 : o.iterationsGoal)
        })
        .Sum(p => p.goalCount * p.cost);
      // Fit points are one percent of coins plus one, with a minimum of 1. 50 coins give (int)0.51
      // = 0, raised to 1, and 999 coins give 10.
      int fitPoints = Mathf.Max((int) ((coins + 1) * 0.01f), 1);
      // Experience is truncated: 50 coins give 15.
      int experience = (int) (coins / 3.2);
      ResourceType resourceType = array[UnityEngine.Random.Range(0, array.Length)];
      int totalIterations = objectives.Sum(o => o.iterationsGoal);
      // Platinum rounds up a quarter of all iterations, so 5 iterations give 2.
      int platinum = Mathf.CeilToInt(totalIterations / 4f);
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = coins,
        rewardType = SportQuestRewardType.Coin
      });
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = fitPoints,
        rewardType = SportQuestRewardType.FitPoints
      });
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = experience,
        rewardType = SportQuestRewardType.Experience
      });
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = 1,
        rewardType = SportQuestRewardType.Resource,
        itemId = resourceType
      });
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = platinum,
        rewardType = SportQuestRewardType.Resource,
        itemId = ResourceType.Platinum
      });
      // The stored order follows SportQuestReward's own comparison rather than insertion order.
      sportQuestRewardList.Sort();
      // The quest type id is left empty for the caller to assign.
      return new SportLaneQuestData()
      {
        questTypeId = string.Empty,
        rewards = sportQuestRewardList.ToArray()
      };
    }

    /// <summary>
    /// questDatas and objectiveDatas are parallel arrays indexed by quest, so they must have equal
    /// lengths. questStateTimer must be non-null, because its seconds are read below.
    /// </summary>
    protected virtual void LoadQuestFromPersistent()
    {
      if (this.persistentData == null)
      {
        Debug.LogError("Persistent data not ready for load, we can't load lane quest!");
      }
      else
      {
        Debug.Log("Loading lane quest from persistent data...");
        int index1;
        for (index1 = 0; index1 < this.persistentData.questDatas.Length; ++index1)
        {
          // A null quest type id becomes empty, so later comparisons only have to handle one form.
          if (this.persistentData.questDatas[index1].questTypeId == null)
            this.persistentData.questDatas[index1].questTypeId = string.Empty;
        }
        LaneQuestLogic laneQuestLogic = new LaneQuestLogic()
        {
          currentStateTimer = this.persistentData.questStateTimer.secondsToFinish > 0.0 ? this.persistentData.questStateTimer : null,
          state = this.persistentData.questState,
          isLastProgressAccumulationFailed = this.persistentData.isLastProgressAccumulationFailed
        };
        for (int index2 = 0; index2 < this.persistentData.questDatas.Length; ++index2)
        {
          SingleSportLaneQuest q = new SingleSportLaneQuest(this.persistentData.questDatas[index2]);
          for (int index3 = 0; index3 < this.persistentData.objectiveDatas[index2].Length; ++index3)
          {
            Data.SportObjectiveData objectiveData = this.persistentData.objectiveDatas[index2][index3];
            q.AddObjective(new SportObjectiveLogic<Data.SportObjectiveData>(objectiveData));
          }
          laneQuestLogic.AddQuest(q);
        }
        // Claiming any quest re-raises onQuestLogicUpdated. The assignment below raises it once
        // more for the new logic.
        laneQuestLogic.onQuestClaimed += e => this.onQuestLogicUpdated.Invoke();
        this.laneQuestLogic = laneQuestLogic;
      }
    }

    /// <summary>
    /// This advances the persisted timer object, which is the same instance the loaded logic holds
    /// when it had time left. For example, with 10 seconds left, fast-forwarding 9.5 leaves 0.5,
    /// which is at most 1, so the state completes.
    /// </summary>
    public virtual void FastForwardTimer(float totalSeconds)
    {
      if (this.persistentData == null || this.persistentData.questStateTimer == null)
        return;
      this.persistentData.questStateTimer.FastForward(totalSeconds);
      if (this.persistentData.questStateTimer.secondsToFinish <= 1f)
        this.onStateCompleted.Invoke();
    }

    protected void StartCoroutine(IEnumerator coroutine)
    {
      this.coroutiner.StartCoroutine(coroutine);
    }

    protected void StopAllCoroutines()
    {
      this.coroutiner.StopAllCoroutines();
    }

    /// <summary>
    /// An empty behaviour that exists only to host coroutines for this state.
    /// </summary>
    private class CoroutinerDummyBehaviour : MonoBehaviour
    {
    }
  }
}
