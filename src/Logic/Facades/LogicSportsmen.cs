/*
 * Keeps a cached roster of sportsmen and the roster capacity upgrade, and exposes both to a bound
 * presentation component. Subscribe stores the presenter, takes the IPersonManager from the same
 * GameObject and hooks birth, death and exercise-finish events; OnDestroy unhooks them. The roster
 * array is fetched from the manager only when a birth or death has marked it stale. Capacity is a
 * row of a data table indexed by the manager's capacity level, and BuyNextExpand raises that level
 * after a successful resource spend. Most members use presenter or manager, so they assume
 * Subscribe has already run.
 */
using Core.EventSystem;
using Logic.Characters;
using Data;
using Data.Person;
using Data.Room;
using System.Collections.Generic;
using Core;
using Core.Analytics;
using UnityEngine;
using System;
using Presentation.Facades;
using System.Linq;

namespace Logic.Facades
{
	/// <summary>
	/// The bridge attribute ties this component to PresentationSportsmen, and that presenter
	/// instance is what Subscribe receives.
	/// </summary>
	[AddComponentMenu("Kingdom/Logic/Facades/Logic Sportsmen")]
	[DisallowMultipleComponent]
    [Bridge.BindBridgeInterface(typeof(PresentationSportsmen))]
    public class LogicSportsmen : BaseLogicFacade
    {
        /// <summary>
        /// Both fields stay null until Subscribe runs.
        /// </summary>
        private PresentationSportsmen presenter;
        private IPersonManager manager;

        /// <summary>
        /// Starts true so that the first read of members fetches the roster.
        /// </summary>
        private bool _isDirty = true;
	    private PersonSportsman[] _members;

        /// <summary>
        /// Setting true through this property also refreshes the HUD. MakeDirty writes the field
        /// directly, so birth and death events only mark the cache stale without a HUD refresh.
        /// </summary>
        private bool isDirty { get { return _isDirty;} set { _isDirty = value; if (value) presenter.UpdateHUD(); } }

        public PersonSportsman[] members { get { return GetMembers(); } }
        public string countRatio { get { return ActualSportsmenCount().ToString() + "/" + GetSportsmenCapacity().ToString(); } }
        public Cost expandCost { get { return GetExpandCost(); } }
        public int nextCapacity { get { return GetNextCapacity(); } }
        private SportsmenStorageCapacity[] tableCapacity { get { return DataTables.instance.sportsmenStorageCapacity; } }

        private int level
        {
            get { return manager.sportsmenCapacityLevel; } 
            set { manager.sportsmenCapacityLevel = value; }
        }

        public int SelectedCharacter { get { return manager.selectedCharacterId;  } }

        public bool IsSportAgencyEnabled { get { return gameCore.sportAgency.canUseMyFeature.canUse; } }
        public CanUseFeatureResult agencyAvailable { get { return gameCore.sportAgency.canUseMyFeature; } }
        public LogicSportAgency agency { get { return gameCore.sportAgency; } }

        [Bridge.BindBridgeSubscribe]
        private void Subscribe(PresentationSportsmen presenter)
        {
            this.presenter = presenter;

            manager = GetComponent<IPersonManager>();

            CharacterBirthEvent.Event += OnCharBirth;
            CharacterDeathEvent.Event += OnCharDeath;

            gameCore.sportsmanTraining.OnExerciseFinish += OnExerciseFinish;
        }

	    private void OnDestroy()
	    {
            CharacterBirthEvent.Event -= OnCharBirth;
            CharacterDeathEvent.Event -= OnCharDeath;

            gameCore.sportsmanTraining.OnExerciseFinish -= OnExerciseFinish;
        }


        /// <summary>
        /// Clearing the flag here goes through the property, but a false value does not trigger
        /// UpdateHUD.
        /// </summary>
        private PersonSportsman[] GetMembers()
        {
            if (isDirty)
            {
                _members = manager.GetSportsmen();
                isDirty = false;
            }
            return _members;    
        }

        private void OnCharBirth(Person person, bool restored, CharacterDestination spawnDestination) { MakeDirty(); }
        private void OnCharDeath(int id) { MakeDirty(); }
        private void MakeDirty() { _isDirty = true; }

        public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, Analytics.MoneyInfo info, string name = null, bool needEnteringState = true)
        {
            // A money event is recorded only when info.itemType is non-empty, as is not the case
            // for the debug helper.
            if (info.itemType != "") PersistentCore.instance.analytics.AddMoneyEvent("Sportsmen", 1, info.itemType, info.itemId);
            var id = manager.CreateSportsman(sportsmanType, gender, name, needEnteringState);
            presenter.UpdateHUD();

            return id;
        }

        public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name = null)
        {
            var id = manager.CreateSportsman(sportsmanType, appearance, name);
            presenter.UpdateHUD();

            return id;
        }

        public void Debug_CreateSportsman() { CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Male, new Analytics.MoneyInfo("",""),  "Rabinovich"); }

        public int RemoveSportsmen(SportsmanType sportsmanType, int count, Analytics.MoneyInfo info) 
        {
            var actual = manager.RemoveSportsmen(sportsmanType, count);
            // Analytics records the count the manager returns, not the requested count.
            PersistentCore.instance.analytics.SpendMoneyEvent("Sportsmen", actual, info.itemType, info.itemId);
            presenter.UpdateHUD();

            return actual; 
        }

        public void KillCharacterRequest(int id, Analytics.MoneyInfo info)
        {
            // One unit of spend is recorded before the kill request, whatever the request then
            // does.
            PersistentCore.instance.analytics.SpendMoneyEvent("Sportsmen", 1, info.itemType, info.itemId);
            manager.KillCharacterRequest(id);
            presenter.UpdateHUD();
        }

        public PersonSportsman GetMember(int id) { return manager.GetPerson(id) as PersonSportsman; }
        public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states) { return manager.GetSportsmanCount(sportsmanType, roomName, states); }
        /// <summary>
        /// Sentenced and Leaving sportsmen are dropped, and so are training ones when
        /// includeTraining is false. A training sportsman is grouped under its exercise's trainTo
        /// type, and an idle one under its own type. For example, two idle Sportsman_0 and one
        /// training toward type X give {false, Sportsman_0, 2} and {true, X, 1}. First throws if an
        /// exercise id is absent from the table.
        /// </summary>
        public List<SportsmenSelection> GetSportsmenTypes(bool includeTraining = true)
        {
            return 
            members
                .Where(m => m.data.state != PersonState.Sentenced && m.data.state != PersonState.Leaving && (!m.isTraining || includeTraining))
                .Select(m => new {m.isTraining, sportsman = m}).Select(data => new {data.isTraining, type = data.isTraining ? DataTables.instance.sportExercises.First(e => e.id == data.sportsman.currentSportExerciseId).trainTo : data.sportsman.sportsmanType})
                    .GroupBy(m => m.isTraining).SelectMany(selecting => selecting.GroupBy(m => m.type).Select(p => new SportsmenSelection { isTraining = selecting.Key, sportsmanType = p.Key, count = p.Count() }))
                .ToList();
        }
         
        public PersonSportsman GetSportsman(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states) { return manager.GetSportsman(sportsmanType, roomName, states); }
        /// <summary>
        /// An out-of-range level is clamped and written back to the manager. With a five-row table
        /// and a stored level of 7, the level becomes 4 and row 4's capacity is returned.
        /// </summary>
        public int GetSportsmenCapacity() { if (level >= tableCapacity.Length) level = tableCapacity.Length - 1; return tableCapacity[level].capacity; }
        /// <summary>
        /// Expansion needs the sport club room to have an expand stage above zero and a table row
        /// beyond the current level.
        /// </summary>
        public bool CanExpand() { return gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) > 0 && level + 1 < tableCapacity.Length; }
        /// <summary>
        /// Leaving sportsmen do not take capacity. With capacity 10 and 11 members of which 2 are
        /// leaving, 9 are counted, so adding is allowed.
        /// </summary>
        public bool CanAdd() { var leavingCount = GetSportsmanCount(null, null, PersonState.Leaving); return GetSportsmenCapacity() > members.Length - leavingCount; }

        /// <summary>
        /// One grouped row produced by GetSportsmenTypes.
        /// </summary>
        public struct SportsmenSelection
        {
            public bool isTraining;
            public SportsmanType sportsmanType;
            public int count;
        }

        private void OnExerciseFinish()
        {
            presenter.UpdateView();
        }

        private Cost GetExpandCost()
        {
            // Reads the row after the current level, so it needs a next row to exist, as CanExpand
            // checks.
            var levelData = tableCapacity[level + 1];
            var cost = new Cost {type = Cost.CostType.ResourcesOnly};
            cost.AddResource(Data.PlayerProfile.ResourceType.Storage_01, levelData.resource_1);
            cost.AddResource(Data.PlayerProfile.ResourceType.Storage_02, levelData.resource_2);
            cost.AddResource(Data.PlayerProfile.ResourceType.Storage_03, levelData.resource_3);
            cost.AddResource(Data.PlayerProfile.ResourceType.Storage_04, levelData.resource_4);
            return cost;
        }

        private int GetNextCapacity()
        {
            if (level + 1 < tableCapacity.Length)
            {
                return tableCapacity[level + 1].capacity; 
            }
            // -1 means there is no further level.
            return -1;
        }

        public void ShowExpandMembersLimit()
        {
            presenter.ExpandMembersLimit();
        }

        public void BuyNextExpand()
        {
            // The level rises only if SpendMoney succeeds. The analytics label names the target
            // level.
            if (CanExpand())
            {
                if (playerProfile.SpendMoney(expandCost,
                            new Analytics.MoneyInfo("SportClub", "BenchExpand " + (level + 1)), true))
                {
                    level += 1;
                    PersistentCore.instance.analytics.GameEvent("UpgradeSportBench");
                }
            }
            else
            {
                Debug.LogError("LogicSportsmen::BuyNextExpand : can't expand");
            }

            // The window is hidden and the HUD refreshed in every outcome, failed spends included.
            presenter.HideExpandWindow();
            presenter.UpdateHUD();
        }

        private int ActualSportsmenCount()
        {
            // Only Sentenced is excluded here, so Leaving sportsmen count toward the displayed
            // ratio, unlike in CanAdd.
            return members.Count(item => item.data.state != PersonState.Sentenced);
        }

        /// <summary>
        /// Walks members of the given type and training flag, using trainTo for training ones, and
        /// selects the match at zero-based position index. It returns that match's one-based
        /// position, which a caller can pass back to cycle. With three matches, index 1 selects the
        /// second and returns 2. Index 3 wraps to the first and returns 1. The method returns 0
        /// when nothing matches.
        /// </summary>
        public int SelectNextSportsman(SportsmanType type, int index, bool isTraining)
        {
            var j = 0;
            PersonSportsman first = null;
            foreach (var item in members)
            {
                // Uses sportsmanData.sportsmanType, while GetSportsmenTypes reads sportsmanType
                // directly.
                var itemType = item.isTraining ? DataTables.instance.sportExercises.First(e => e.id == item.currentSportExerciseId).trainTo : item.sportsmanData.sportsmanType;
                if (itemType != type || item.isTraining != isTraining) 
                    continue;
                if (j == 0)
                    first = item;
                if (j >= index)
                {
                    manager.SelectCharacterRequest(item.id);
                    return j + 1;
                }
                j++;
            }
            if (first != null)
            {
                manager.SelectCharacterRequest(first.id);
                return 1;
            }
            return 0;
        }

        public bool IsSportsmensId(int id)
        {
            // Reads the cached array of the gameCore sportsmen instance without refreshing it, so
            // this returns false before any roster fetch and can miss changes not yet fetched.
            if (gameCore.sportsmen._members == null) return false;
            return gameCore.sportsmen._members.Any(s => s.id == id);
        }

        /// <summary>
        /// The price of a single type is its coins value converted through Cost.CoinsToFitBucks. An
        /// unknown type logs an error and yields a cost with no value set.
        /// </summary>
        public static Cost GetSportsmanCost(SportsmanType type)
        {
            var cost = new Cost();
            cost.type = Cost.CostType.BucksOnly;
            if (DataTables.instance.sportsmen.ContainsKey(type))
            {
                var bucks = DataTables.instance.sportsmen[type].coins;
                cost.value = Cost.CoinsToFitBucks(bucks);
            }
            else
            {
                Debug.LogError("IMPOSSIBRU: wront sporsman type");
            }
            return cost;
        }

        /// <summary>
        /// Sums the table's bucks column directly for each unit. Unknown types are logged and
        /// skipped, and an empty array gives a zero-value cost.
        /// </summary>
        public static Cost GetSportsmanCost(SportsmanCostUnit[] members)
        {
            Cost cost = new Cost();
            cost.type = Cost.CostType.BucksOnly;
            foreach (var sm in members)
            {
                if (DataTables.instance.sportsmen.ContainsKey(sm.sportsmanType))
                {
                    var bucks = DataTables.instance.sportsmen[sm.sportsmanType].bucks;
                    cost.value += bucks;
                }
                else
                {
                    Debug.LogError("IMPOSSIBRU: wront sporsman type");
                }
            }
            return cost;
        }
    }
}
