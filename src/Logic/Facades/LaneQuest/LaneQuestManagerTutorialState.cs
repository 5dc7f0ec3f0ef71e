/*
 * Tutorial lane quest state. It builds one fixed quest with a single Sportsman_1 objective of one
 * iteration and a very long timer, and sets the state to Tutorial. It then loads that quest and
 * raises onStateCompleted once the quest is claimed. Its reward generator replaces the base one
 * with coins, an eighth of the coins as experience, one random resource and 5 Fitbucks, and adds
 * no fit points or platinum.
 */
using Data;
using Data.Person;
using Data.PlayerProfile;
using Logic.Core;
using Logic.Quests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Logic.Facades.LaneQuest
{
  public class LaneQuestManagerTutorialState : LaneQuestManagerState
  {
    public LaneQuestManagerTutorialState(IGameCore gameCore)
      : base(gameCore)
    {
    }

    public override string debugStateName
    {
      get
      {
        return "Tutorial";
      }
    }

    public override void Start(LaneQuestManager.LaneQuestPersistentData oldData)
    {
      this.persistentData = new LaneQuestManager.LaneQuestPersistentData();
      Debug.Log("Set tutorial data for lane quest");
      // 999999 seconds is about eleven and a half days. The timer must also be non-null for
      // LoadQuestFromPersistent.
      this.persistentData.questStateTimer = new global::Core.Timer.TimerFloat(999999f);
      List<Data.SportObjectiveData> objectives = new List<Data.SportObjectiveData>()
      {
        new Data.SportObjectiveData()
        {
          sportsmanType = SportsmanType.Sportsman_1,
          iterationsGoal = 1
        }
      };
      this.persistentData.questDatas = new SportLaneQuestData[1]
      {
        this.GenerateQuestDataFromObjectives(objectives)
      };
      // Replaces the empty id left by the generator.
      this.persistentData.questDatas[0].questTypeId = "LaneQuestTutorialEvent";
      // Experience and fit point rewards are scaled by the total iterations. Here the total is 1,
      // so the counts stay the same, and the overridden generator adds no fit points, so only
      // experience matches.
      for (int index = 0; index < this.persistentData.questDatas[0].rewards.Length; ++index)
      {
        if (this.persistentData.questDatas[0].rewards[index].rewardType == SportQuestRewardType.Experience || this.persistentData.questDatas[0].rewards[index].rewardType == SportQuestRewardType.FitPoints)
        {
          SportQuestReward[] rewards = this.persistentData.questDatas[0].rewards;
          rewards[index].count = rewards[index].count * objectives.Sum(o => o.iterationsGoal);
        }
      }
      // One objective array, matching the single quest data entry by index.
      this.persistentData.objectiveDatas = new Data.SportObjectiveData[1][]
      {
        objectives.ToArray()
      };
      this.persistentData.questState = LaneQuestState.Tutorial;
      this.LoadQuestFromPersistent();
      // The subscription must come after loading, because laneQuestLogic is only created there.
      // Release removes it.
      this.laneQuestLogic.onQuestClaimed += new Logic.Quests.BaseQuestLogic<SportLaneQuestData>.OnQuestClaimed_Delegate(this.OnQuestClaim);
      base.Start(oldData);
    }

    /// <summary>
    /// The base version has already turned null ids into empty ones. This override then maps empty
    /// ids to the tutorial id, so it must run after the base call.
    /// </summary>
    protected override void LoadQuestFromPersistent()
    {
      base.LoadQuestFromPersistent();
      if (this.persistentData == null || this.persistentData.questDatas.Length <= 0)
        return;
      for (int index = 0; index < this.persistentData.questDatas.Length; ++index)
      {
        SportLaneQuestData questData = this.persistentData.questDatas[index];
        if (questData.questTypeId == null || questData.questTypeId == string.Empty)
          questData.questTypeId = "LaneQuestTutorialEvent";
      }
    }

    protected override SportLaneQuestData GenerateQuestDataFromObjectives(
      List<Data.SportObjectiveData> objectives)
    {
      List<SportQuestReward> sportQuestRewardList = new List<SportQuestReward>();
      ResourceType[] array = DataTables.instance.balanceData.Storage.Resources
        .Where(x => !x.Value.disabled && x.Value.availableAsSportLaneQuestReward)
        .Select(x => x.Key)
        .ToArray();
      int coins = DataTables.instance.sportsmen
        .Where(p => objectives.Any(o => o.sportsmanType == p.Key))
        .Select(p => new
        {
          sportsmanType = p.Key,
          cost = p.Value.coins,
          goalCount = objectives.Sum(o => o.sportsmanType != p.Key ? 0 : o.iterationsGoal)
        })
        .Sum(p => p.goalCount * p.cost);
      // Integer division: 50 coins give 6 experience.
      int experience = coins / 8;
      ResourceType resourceType = array[UnityEngine.Random.Range(0, array.Length)];
      sportQuestRewardList.Add(new SportQuestReward()
      {
        count = coins,
        rewardType = SportQuestRewardType.Coin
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
        count = 5,
        rewardType = SportQuestRewardType.Fitbucks
      });
      sportQuestRewardList.Sort();
      return new SportLaneQuestData()
      {
        questTypeId = string.Empty,
        rewards = sportQuestRewardList.ToArray()
      };
    }

    private void OnQuestClaim(Logic.Quests.BaseQuestLogic<SportLaneQuestData> quest)
    {
      this.onStateCompleted.Invoke();
    }

    /// <summary>
    /// This only detaches the tutorial claim handler. The null check covers Release being called
    /// before Start.
    /// </summary>
    public override void Release()
    {
      if (this.laneQuestLogic == null)
        return;
      this.laneQuestLogic.onQuestClaimed -= new Logic.Quests.BaseQuestLogic<SportLaneQuestData>.OnQuestClaimed_Delegate(this.OnQuestClaim);
    }
  }
}
