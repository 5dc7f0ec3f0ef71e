/*
 * Loads the game's balance tables from CSV resources, plus one JSON resource, into a single lazily
 * created object, then cross-links the parsed records. The private constructor first parses each
 * table into a property. It then runs the linking steps: daily bonus days get their boxes and
 * rewards, training equipment and exercises point at each other, shop prices are copied onto
 * estate types, and sport exercises get sportsmen name ids. The linking steps read tables that
 * parsing filled in, so they must run after the parse calls they depend on. Properties can be read
 * from anywhere but are set only inside this class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Data.Estate;
using Data.Person;
using Data.PlayerProfile;
using Data.Room;
using FileSystem;
using UnityEngine;
using EquipmentUpgradeInfo = Data.Estate.Upgrades.EquipmentUpgradeInfo;
using Data.IAP;

namespace Data
{
	public class DataTables
	{
		static DataTables _instance;
		/// <summary>
		/// The object is built on first read, so the whole parsing and linking cost falls on the
		/// first caller; every later read returns the same object.
		/// </summary>
		public static DataTables instance
		{
			get
			{
				if(_instance == null) _instance = new DataTables(); return _instance;
			}
		}

		/// <summary>
		/// Raw day-by-box table, kept private because it is only the input for building
		/// dailyBonusDays and dailyBonusBoxes in LinkDailyBonusTables.
		/// </summary>
		TableData _dailyBonusDays;

		private DataTables()
		{
			// The equipment shop file is parsed twice: as a generic TableData, whose rows
			// BindShopDataToEstates scans for prices, and as typed rows in shopEquip.
			equipmentShop = ParserCSV.Parse(ResourcePaths.BalanceTables.equipmentShop);
			shopEquip = ParserCSV.ParseToArray<EquipDecorShopTableData>(ResourcePaths.BalanceTables.equipmentShop);
			decorShop = ParserCSV.Parse(ResourcePaths.BalanceTables.decorShop);
			shopDecor = ParserCSV.ParseToArray<EquipDecorShopTableData>(ResourcePaths.BalanceTables.decorShop);
			bankShop = ParserCSV.Parse(ResourcePaths.BalanceTables.bankShop);
			// ParseToDictionary keys each record by its "id" column.
			resourceShop = ParserCSV.ParseToDictionary<ResourceType, ResourceShopInfo>(ResourcePaths.BalanceTables.resourceShop, "id");
            rankAchievements = ParserCSV.ParseToArray<RankAchievementTableData>(ResourcePaths.BalanceTables.rankAchievements);
            rankReward = ParserCSV.ParseToDictionary<int, RankReward>(ResourcePaths.BalanceTables.rankReward, "id");
            playerLevels = ParserCSV.Parse(ResourcePaths.BalanceTables.playerLevels);
			dailyBonusRewards = ParserCSV.ParseToArray<DailyBonusReward>(ResourcePaths.BalanceTables.dailyBonusRewards);
			storageCapacity = ParserCSV.ParseToArray<StorageCapacity>(ResourcePaths.BalanceTables.storageCapacity);
			_dailyBonusDays = ParserCSV.Parse(ResourcePaths.BalanceTables.dailyBonusDays);
			wallFloorShopItems = ParserCSV.ParseToDictionary<int, WallFloorShopItem>(ResourcePaths.BalanceTables.wallFloorShop, "id");
			// The wall/floor shop file is also read twice, once keyed by id and once as a plain
			// array.
			shopInterior = ParserCSV.ParseToArray<InteriorShopTableData>(ResourcePaths.BalanceTables.wallFloorShop);
			// Rows are keyed by a composite key type rather than by a single "id" column.
			expand = ParserCSV.ParseToDictionaryWithCompositeKey<RoomExpandInfo.Key, RoomExpandInfo>(ResourcePaths.BalanceTables.expand);
			// In-app purchase entries are read from the Android table only, keyed by their string
			// id.
			iapEntries = ParserCSV.ParseToDictionary<string, IAPEntryData>(ResourcePaths.BalanceTables.iapAndroid, "id");
			laneQuestsCounts = ParserCSV.ParseToArray<LaneQuestsCount>(ResourcePaths.BalanceTables.laneQuestsCount);
			estateTypes = ParserCSV.ParseToDictionary<int, EstateType>(ResourcePaths.BalanceTables.estateTypes, "id");
			// A null result means the file failed to parse. The error is logged, construction
			// carries on, and the property stays null.
			if(estateTypes == null) Debug.LogErrorFormat("Failed to parse equipments data file \"{0}\".", ResourcePaths.BalanceTables.estateTypes);
			equipmentUpgrades = ParserCSV.ParseToDictionaryWithCompositeKey<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo>(ResourcePaths.BalanceTables.equipmentUpgrades);
			costumes = ParserCSV.ParseToArray<Costume>(ResourcePaths.BalanceTables.costumes);
			if(costumes == null) Debug.LogErrorFormat("Failed to parse costumes data file \"{0}\".", ResourcePaths.BalanceTables.costumes);
			styleCapacity = ParserCSV.ParseToArray<StyleCapacity>(ResourcePaths.BalanceTables.clubStyle);
			if(styleCapacity == null) Debug.LogErrorFormat("Failed to parse data file \"{0}\".", ResourcePaths.BalanceTables.clubStyle);
			capacityLevels = ParserCSV.ParseToArray<CapacityLevels>(ResourcePaths.BalanceTables.capacityLevels);
			if(capacityLevels == null) Debug.LogErrorFormat("Failed to parse data file \"{0}\".", ResourcePaths.BalanceTables.capacityLevels);
			memberBodies = ParserCSV.ParseToDictionary<int, MemberBody>(ResourcePaths.BalanceTables.memberBodies, "id");
			if(memberBodies == null) Debug.LogErrorFormat("Failed to parse member bodies data file \"{0}\".", ResourcePaths.BalanceTables.memberBodies);
			sportCostumes = ParserCSV.ParseToArray<SportCostume>(ResourcePaths.BalanceTables.sportCostumes);
			if(sportCostumes == null) Debug.LogErrorFormat("Failed to parse sport costumes data file \"{0}\".", ResourcePaths.BalanceTables.sportCostumes);
			resourcesInfo = ParserCSV.ParseToArray<ResourceInfo>(ResourcePaths.BalanceTables.resourcesInfo);
			if(resourcesInfo == null) Debug.LogErrorFormat("Failed to parse resources info data file \"{0}\".", ResourcePaths.BalanceTables.resourcesInfo);
			exercises = ParserCSV.ParseToDictionary<int, Exercise>(ResourcePaths.BalanceTables.exercises, "id");
			if(exercises == null) Debug.LogErrorFormat("Failed to parse exercises (actions) data file \"{0}\".", ResourcePaths.BalanceTables.exercises);
			// The full first-name table is split by its gender flags. A name with both flags set
			// lands in both dictionaries, and one with neither flag set lands in neither. If
			// parsing fails, both gendered dictionaries stay null.
			Dictionary<int, PersonName> firstNameAll = ParserCSV.ParseToDictionary<int, PersonName>(ResourcePaths.BalanceTables.personFirstNames, "id");
			if (firstNameAll != null)
			{
				personFirstNamesMale = firstNameAll.Where(name => name.Value.male == true).ToDictionary(pair => pair.Key, pair => pair.Value);
				personFirstNamesFemale = firstNameAll.Where(name => name.Value.female == true).ToDictionary(pair => pair.Key, pair => pair.Value);
			}
			else Debug.LogErrorFormat("Failed to parse person's first names  data file \"{0}\".", ResourcePaths.BalanceTables.personFirstNames);
			// Last names are split the same way as first names.
			Dictionary<int, PersonName> lastNameAll = ParserCSV.ParseToDictionary<int, PersonName>(ResourcePaths.BalanceTables.personLastNames, "id");
			if (lastNameAll != null)
			{
				personLastNamesMale = lastNameAll.Where(name => name.Value.male == true).ToDictionary(pair => pair.Key, pair => pair.Value);
				personLastNamesFemale = lastNameAll.Where(name => name.Value.female == true).ToDictionary(pair => pair.Key, pair => pair.Value);
			}
			else Debug.LogErrorFormat("Failed to parse person's last names  data file \"{0}\".", ResourcePaths.BalanceTables.personLastNames);
			
			sportResources = ParserCSV.ParseToArray<SportResourceData>(ResourcePaths.BalanceTables.sportResourceData);
			sportEquipment = ParserCSV.ParseToArray<SportEquipData>(ResourcePaths.BalanceTables.sportEquipData);
			sportExercises = ParserCSV.ParseToArray<SportExercise>(ResourcePaths.BalanceTables.sportExercises);
			sportsmen = ParserCSV.ParseToDictionary<SportsmanType, SportsmanData>(ResourcePaths.BalanceTables.sportsmen, "id");
			sportsmenStorageCapacity = ParserCSV.ParseToArray<SportsmenStorageCapacity>(ResourcePaths.BalanceTables.sportsmenStorageCapacity);
            assistantLevelUpDatas = ParserCSV.ParseToArray<AssistantLevelUpData>(ResourcePaths.BalanceTables.assistantLevelUpDatas);
            assistentHireInfos = ParserCSV.ParseToArray<AssistentHireInfo>(ResourcePaths.BalanceTables.assistentHireInfos);
            assistentSkillInfos = ParserCSV.ParseToArray<AssistentSkillInfo>(ResourcePaths.BalanceTables.assistentSkillInfos);

			// LinkDailyBonusTables needs _dailyBonusDays and dailyBonusRewards, the two exercise
			// binds need estateTypes and exercises, and BindShopDataToEstates needs equipmentShop,
			// decorShop and estateTypes. That is why all of these run after the parse block.
			LinkDailyBonusTables();
			BindEstateTypesToExercises();
			BindExercisesToEstateTypes();
			BindShopDataToEstates();
			BindSportExerciseNames();
			// The balance file is JSON rather than CSV: it is loaded as a TextAsset and
			// deserialized with Newtonsoft.Json into BalanceData.
			TextAsset balanceRaw = Resources.Load(ResourcePaths.BalanceTables.balance) as TextAsset;
			balanceData = Newtonsoft.Json.JsonConvert.DeserializeObject<BalanceData>(balanceRaw.text);
			personsPhrases = ParserCSV.ParseToArray<PersonPhrase>(ResourcePaths.BalanceTables.personsPhrases);
			promoPurchases = ParserCSV.ParseToArray<PromoPurchases>(ResourcePaths.BalanceTables.promoPurchases);
        }

		public TableData equipmentShop { get; private set; }
		public EquipDecorShopTableData[] shopEquip { get; private set; }
		public EquipDecorShopTableData[] shopDecor { get; private set; }
		public InteriorShopTableData[] shopInterior { get; private set; }
		public TableData decorShop { get; private set; }
		public TableData bankShop { get; private set; }
		public Dictionary<ResourceType, ResourceShopInfo> resourceShop { get; private set; }
        public Dictionary<RoomExpandInfo.Key, RoomExpandInfo> expand { get; private set; }
		public TableData playerLevels { get; private set; }
		public StorageCapacity[] storageCapacity { get; private set; }
		public Costume[] costumes { get; private set; }
		public DailyBonusReward[] dailyBonusRewards { get; private set; }
		public Dictionary<int, DailyBonusBox> dailyBonusBoxes { get; private set; }
		public DailyBonusDay[] dailyBonusDays { get; private set; }
		public StyleCapacity[] styleCapacity { get; private set; }
		public Dictionary<int, WallFloorShopItem> wallFloorShopItems { get; private set; }
		public Dictionary<int, EstateType> estateTypes { get; private set; }
		public Dictionary<EquipmentUpgradeInfo.Key, EquipmentUpgradeInfo> equipmentUpgrades { get; private set; }
		public Dictionary<int, MemberBody> memberBodies { get; private set; }
		public Dictionary<int, Exercise> exercises { get; private set; }
		public Dictionary<int, PersonName> personFirstNamesMale { get; private set; }
		public Dictionary<int, PersonName> personFirstNamesFemale { get; private set; }
		public Dictionary<int, PersonName> personLastNamesMale { get; private set; }
		public Dictionary<int, PersonName> personLastNamesFemale { get; private set; }
		public Dictionary<string, IAPEntryData> iapEntries { get; private set; }
		public SportResourceData[] sportResources { get; private set; }
		public SportEquipData[] sportEquipment { get; private set; }
		public SportExercise[] sportExercises { get; private set; }
		public Dictionary<SportsmanType,SportsmanData> sportsmen { get; private set; }
		public SportsmenStorageCapacity[] sportsmenStorageCapacity { get; private set; }
		public PersonPhrase[] personsPhrases { get; private set; }
		public CapacityLevels[] capacityLevels { get; private set; }
		public BalanceData balanceData { get; private set; }
		public LaneQuestsCount[] laneQuestsCounts { get; private set; }
		public SportCostume[] sportCostumes { get; private set; }
		public ResourceInfo[] resourcesInfo { get; private set; }
		public PromoPurchases[] promoPurchases { get; private set; }
        public RankAchievementTableData[] rankAchievements { get; private set; }
		public Dictionary<int, RankReward> rankReward { get; private set; }
        public AssistantLevelUpData[] assistantLevelUpDatas { get; private set; }
        public AssistentSkillInfo[] assistentSkillInfos { get; private set; }
        public AssistentHireInfo[] assistentHireInfos { get; private set; }

		/// <summary>
		/// Only Training estate types are handled here. Each exercise they list gets a
		/// back-reference to that equipment. The equipment takes its stats from a listed exercise
		/// of tier 3; if several listed exercises are tier 3, the last one in exercisesIds wins.
		/// Ids missing from exercises are logged and skipped.
		/// </summary>
		void BindEstateTypesToExercises()
		{
			foreach (KeyValuePair<int, EstateType> keyValuePair in estateTypes)
			{
				if(keyValuePair.Value.itemType == EstateType.Subtype.Training)
				{
					EstateType equipment = keyValuePair.Value;
					foreach (int exerciseId in keyValuePair.Value.exercisesIds)
					{
						Exercise exercise;
						if(exercises.TryGetValue(exerciseId, out exercise))
						{
							// If two equipment types list the same exercise id, the one iterated
							// last becomes the exercise's equipment.
							exercise.equipment = equipment;
							if(exercise.tier == 3)
								equipment.stats = exercise.stats;
						}
						else Debug.LogErrorFormat("Invalid exercise ID {0} int Equipment {1} ({2})", exerciseId, keyValuePair.Key, keyValuePair.Value.locNameId);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the previous bind, this runs for every estate type, whatever its subtype. It
		/// builds an array parallel to exercisesIds. For example, ids [5, 99] with 99 unknown give
		/// [exercise 5, null], because TryGetValue writes null into the slot on a miss.
		/// </summary>
		void BindExercisesToEstateTypes()
		{
			foreach (KeyValuePair<int, EstateType> keyValuePair in estateTypes)
			{
				Exercise[] exs = new Exercise[keyValuePair.Value.exercisesIds.Length];
				for (int i = 0; i < keyValuePair.Value.exercisesIds.Length; i++)
				{
					exercises.TryGetValue(keyValuePair.Value.exercisesIds[i], out exs[i]);
				}
				keyValuePair.Value.exercises = exs;
			}
		}

		/// <summary>
		/// Copies a price from the matching shop table onto Training and Decor estate types; other
		/// subtypes keep whatever price they already had. Each estate type scans all shop rows, so
		/// if several rows share its id, the last one sets the price.
		/// </summary>
		void BindShopDataToEstates()
		{
			foreach (KeyValuePair<int, EstateType> keyValuePair in estateTypes)
			{
				if(keyValuePair.Value.itemType == EstateType.Subtype.Training)
				{
					foreach (TableDataRow tableDataRow in equipmentShop.rows)
					{
						if (tableDataRow.id == keyValuePair.Value.id )
						{

							// A "Coins" price_type maps to Dollar, and any other value, including
							// a missing one, maps to Crystal. A missing price becomes -1. The
							// level requirement is read back from the estate type found by the row
							// id.
							keyValuePair.Value.price = new Cost(tableDataRow.GetString("price_type", "") == "Coins" ? Cost.CostType.Dollar : Cost.CostType.Crystal, tableDataRow.GetInt("price", -1), estateTypes[tableDataRow.id].levelRequirement);
						}
					}
				}
				else if(keyValuePair.Value.itemType == EstateType.Subtype.Decor)
				{
					foreach (TableDataRow tableDataRow in decorShop.rows)
					{
						if (tableDataRow.id == keyValuePair.Value.id )
						{
							keyValuePair.Value.price = new Cost(tableDataRow.GetString("price_type", "") == "Coins" ? Cost.CostType.Dollar : Cost.CostType.Crystal, tableDataRow.GetInt("price", -1), estateTypes[tableDataRow.id].levelRequirement);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one DailyBonusDay per row of the day table. Every column except two is treated as
		/// a box column named box1, box2, and so on. For example, columns day, level and box1 to
		/// box10 make 12 keys, so boxColumnCount is 10 and j runs 0 to 9, reading box1 to box10.
		/// </summary>
		void LinkDailyBonusTables()
		{
			dailyBonusBoxes = new Dictionary<int, DailyBonusBox>();

			dailyBonusDays = new DailyBonusDay[_dailyBonusDays.rows.Length];
			int boxColumnCount = _dailyBonusDays.keys.Length - 2;
			for(int i = 0; i < dailyBonusDays.Length; ++i)
			{
				DailyBonusDay day = dailyBonusDays[i] = new DailyBonusDay();

				for (int j = 0; j < boxColumnCount; j++)
				{
					string key = "box" + (j + 1);
					TableDataRow row = _dailyBonusDays.rows[i];
					day.dayIdx = row.GetInt("day", -1);
					day.level = row.GetInt("level", -1);

					// A missing or empty box cell reads as -1 and is only logged, so that day
					// simply lacks that box.
					int boxId = row.GetInt(key, -1);
					if (boxId != -1)
					{
						// Boxes are shared by id: days that name the same box id hold the same
						// DailyBonusBox instance.
						if (!dailyBonusBoxes.ContainsKey(boxId))
						{
							dailyBonusBoxes.Add(boxId, new DailyBonusBox());
                        }

						DailyBonusBox box = dailyBonusBoxes[boxId];
						BindRewardsToBox(box, boxId);

						// The box10 column is the day's mandatory box; every other column is added
						// to the day's optional boxes list.
						if (key == "box10")
							day.mandatoryBox = box;
						else
							day.boxes.Add(box);

					}
					else
						Debug.LogError("LinkDailyBonusTables no box id for " + key);
				}
			}
		}

		/// <summary>
		/// Fills a box with every reward whose boxId matches.
		/// </summary>
		void BindRewardsToBox(DailyBonusBox box, int id)
		{
			if (box == null) { Debug.LogError("BindRewardsToBox : null box"); return; }
			// A box that already has rewards is left alone, so a box shared by several days is
			// filled only once. A box with no matching rewards stays empty and is rescanned on
			// each reuse.
			if (box.rewards.Count > 0) return;

			foreach(DailyBonusReward reward in dailyBonusRewards)
			{
				if(reward.boxId == id)
				{
					box.rewards.Add(reward);
				}
			}
		}

		/// <summary>
		/// Gives each sport exercise the name id of the sportsman type it trains toward. If the
		/// sportsmen table has no entry for that type, the name id is set to an empty string.
		/// </summary>
		void BindSportExerciseNames()
		{
			foreach(SportExercise exercise in sportExercises)
			{
				if(sportsmen.ContainsKey(exercise.trainTo))
				{
					exercise.sportLocNameId = sportsmen[exercise.trainTo].locNameId;
				}
				else
				{
					exercise.sportLocNameId = "";
				}
			}
		}
	}
}
