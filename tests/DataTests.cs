/*
 * These tests cover ParserCSV on small tables written at run time into Resources/DataTests under
 * the test output. They also load the shipped DataTables, check the links between its tables,
 * check that every referenced text id has a text in each language, and check that the JSON
 * converters store table rows by id. Errors are caught through Application.logMessageReceived:
 * each error, exception or assert message lands in errors, and the tests assert exact counts of
 * them. Dispose unhooks the log handler and deletes every table the test wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Room;
using FileSystem;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The log event is global, so tests running in parallel would add to each other's error lists
    /// and break the exact counts.
    /// </summary>
    [CollectionDefinition("DataTests", DisableParallelization = true)]
    public class DataTestsCollection
    {
    }

    /// <summary>
    /// The data layer: the CSV parser's rules on tables written for the test, the shipped tables
    /// loading and linking without an error, and the values the links produce.
    /// </summary>
    [Collection("DataTests")]
    public class DataTests : IDisposable
    {
        /// <summary>
        /// This sits under Resources because ParserCSV takes resource paths; WriteTable returns a
        /// path relative to that folder.
        /// </summary>
        private readonly string folder;
        /// <summary>
        /// Collects the message text of errors, exceptions and asserts; OnLog adds to it under a
        /// lock on the list.
        /// </summary>
        private readonly List<string> errors = new List<string>();
        /// <summary>
        /// Every file WriteTable creates, deleted again in Dispose.
        /// </summary>
        private readonly List<string> written = new List<string>();

        public DataTests()
        {
            folder = Path.Combine(AppContext.BaseDirectory, "Resources", "DataTests");
            Directory.CreateDirectory(folder);
            // Hooked for each test instance and unhooked in Dispose.
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            foreach (string file in written)
                File.Delete(file);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            // Plain logs and warnings are ignored, so only real errors count.
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                lock (errors)
                {
                    errors.Add(condition);
                }
            }
        }

        /// <summary>
        /// Writes a table under the output's Resources folder and returns its resource path.
        /// </summary>
        private string WriteTable(string text)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own file
            // name.
            string name = "table_" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(folder, name + ".csv");
            File.WriteAllText(file, text);
            written.Add(file);
            // The resource path has no extension and is relative to Resources, matching the form
            // ParserCSV.Parse expects.
            return "DataTests/" + name;
        }

        public enum Shade
        {
            Light,
            Dark,
        }

        /// <summary>
        /// The row type covers each kind of cell: int, string, float, bool, enum, TimeSpan, a
        /// column renamed by CSVName and a private setter method. The initial values show whether
        /// an empty cell left a field alone.
        /// </summary>
        public class Row
        {
            public int id;
            public string name = "unset";
            public int count = 7;
            public float ratio;
            public bool flag;
            public Shade shade = Shade.Light;
            public TimeSpan time;
            [CSVName("Renamed Column")]
            public int renamed;
            /// <summary>
            /// Filled only through SetFromColumn; the table has no column for it, and row 2 shows
            /// it stays null when the setter cell is empty.
            /// </summary>
            [CSVName("")]
            public string filledBySetter;
            /// <summary>
            /// No column has this name, so the parser must keep the initial "kept".
            /// </summary>
            public string notInTable = "kept";

            /// <summary>
            /// The "setter" column goes to this private method; the cell "abc" becomes "set:abc".
            /// </summary>
            [CSVName("setter")]
            private void SetFromColumn(string value)
            {
                filledBySetter = "set:" + value;
            }
        }

        /// <summary>
        /// A value-type row, to check that the parser fills structs as well as classes.
        /// </summary>
        public struct StructRow
        {
            public int id;
            public string name;
        }

        [Fact]
        public void ParseKeepsHeaderReadsCellsWithDefaultsAndLogsAMissingTable()
        {
            // The rows test a quoted comma, doubled quotes inside quotes, an empty last cell, a
            // blank line that is skipped (3 rows, not 4) and a non-number "abc" in an int column.
            string path = WriteTable("id,name,value\n1,\"Smith, John\",5\n2,\"say \"\"hi\"\"\",\n\n3,plain,abc\n");

            TableData table = ParserCSV.Parse(path);

            Assert.Equal(new[] { "id", "name", "value" }, table.keys);
            Assert.Equal(3, table.rows.Length);
            Assert.Equal("Smith, John", table.rows[0].GetString("name", "x"));
            Assert.Equal("say \"hi\"", table.rows[1].GetString("name", "x"));
            Assert.Equal(5, table.rows[0].GetInt("value", -1));
            // Row 2's empty value cell gives the default -1 for GetInt but "" for GetString, not
            // the default "x".
            Assert.Equal(-1, table.rows[1].GetInt("value", -1));
            Assert.Equal("", table.rows[1].GetString("value", "x"));
            Assert.Equal(-1, table.rows[2].GetInt("value", -1));
            Assert.Equal(-1, table.rows[0].GetInt("missing", -1));
            Assert.Equal("x", table.rows[0].GetString("missing", "x"));
            // The row's id comes from the id column: the second row has id 2.
            Assert.Equal(2, table.rows[1].id);
            Assert.Same(table.rows[2], table.GetRowById(3));
            Assert.Null(table.GetRowById(9));
            // ColumnToArrayOfInt puts 0 where GetInt gave -1, for both the empty cell and "abc".
            Assert.Equal(new[] { 5, 0, 0 }, table.ColumnToArrayOfInt("value"));

            // A missing table is logged and gives null.
            Assert.Null(ParserCSV.Parse("DataTests/no_such_table"));
            Assert.Null(ParserCSV.ParseToArray<Row>("DataTests/no_such_table"));
            // Each of the two calls on the missing table logs one error.
            Assert.Equal(2, errors.Count);
        }

        [Fact]
        public void ParseToArrayFillsFieldsAndSettersSkipsEmptyCellsAndBadRows()
        {
            // CRLF line endings, and an "extra" column that no field matches.
            string path = WriteTable(
                "id,name,count,ratio,flag,shade,time,Renamed Column,setter,extra\r\n" +
                "1,first,3,0.5,true,dark,00:00:10,42,abc,ignored\r\n" +
                "2,,,,1,DARK,,,,\r\n");

            Row[] rows = ParserCSV.ParseToArray<Row>(path);

            Assert.Equal(2, rows.Length);
            Assert.Equal(1, rows[0].id);
            Assert.Equal("first", rows[0].name);
            Assert.Equal(3, rows[0].count);
            Assert.Equal(0.5f, rows[0].ratio);
            Assert.True(rows[0].flag);
            // Lowercase "dark" and, in row 2, uppercase "DARK" both parse to Shade.Dark.
            Assert.Equal(Shade.Dark, rows[0].shade);
            Assert.Equal(TimeSpan.FromSeconds(10), rows[0].time);
            Assert.Equal(42, rows[0].renamed);
            Assert.Equal("set:abc", rows[0].filledBySetter);
            Assert.Equal("kept", rows[0].notInTable);

            // Empty cells leave the initial values alone and do not call setters.
            Assert.Equal("unset", rows[1].name);
            Assert.Equal(7, rows[1].count);
            // Row 2's flag cell "1" reads as true.
            Assert.True(rows[1].flag);
            Assert.Equal(Shade.Dark, rows[1].shade);
            Assert.Null(rows[1].filledBySetter);
            // Neither the unknown "extra" column nor the empty cells are logged.
            Assert.Empty(errors);

            // A row with a cell its field cannot take is logged and skipped.
            path = WriteTable("id,count,shade\n1,1,Light\n2,many,Light\n3,3,Purple\n4,4,Dark\n");

            // Row 2 ("many" in an int column) and row 3 ("Purple" is no Shade) are each skipped
            // with one error, so ids 1 and 4 remain and two errors are logged.
            rows = ParserCSV.ParseToArray<Row>(path);

            Assert.Equal(new[] { 1, 4 }, rows.Select(r => r.id).ToArray());
            Assert.Equal(2, errors.Count);

            // A quoted list reaches the setter whole.
            path = WriteTable("id,priceType,priceAmount,skills\nt1,fitBucks,20,\"TrainTimeReduce,RavenueIncrease\"\n");

            // The quotes keep "TrainTimeReduce,RavenueIncrease" in one cell. The priceType
            // fitBucks and priceAmount 20 become a BucksOnly cost of 20.
            AssistentHireInfo[] infos = ParserCSV.ParseToArray<AssistentHireInfo>(path);

            Assert.Equal(new[] { AssistentSkillType.TrainTimeReduce, AssistentSkillType.RavenueIncrease }, infos[0].mySkillTypes);
            Assert.Equal(Cost.CostType.BucksOnly, infos[0].hireCost.type);
            Assert.Equal(20, infos[0].hireCost.value);
        }

        [Fact]
        public void StructRowsAndDictionaryKeysSimpleAndComposite()
        {
            // Id 5 appears twice, on rows 1 and 3.
            string path = WriteTable("id,name\n5,five\n6,six\n5,again\n");

            StructRow[] rows = ParserCSV.ParseToArray<StructRow>(path);
            Dictionary<int, StructRow> byId = ParserCSV.ParseToDictionary<int, StructRow>(path, "id");

            Assert.Equal("six", rows[1].name);
            // The array keeps all three rows. The dictionary keeps the first row with id 5
            // ("five") and logs one error for the duplicate, so it has 2 entries.
            Assert.Equal(2, byId.Count);
            Assert.Equal("five", byId[5].name);
            Assert.Single(errors);

            string enumPath = WriteTable("id,bucks\nexpand_01,4\nPlatinum,9\n");
            // The key column is parsed into ResourceType: "expand_01" reads as Expand_01 whatever
            // its case.
            Dictionary<ResourceType, ResourceShopInfo> byResource = ParserCSV.ParseToDictionary<ResourceType, ResourceShopInfo>(enumPath, "id");
            Assert.Equal(4, byResource[ResourceType.Expand_01].bucks);
            Assert.Equal(9, byResource[ResourceType.Platinum].bucks);

            // A composite key is filled from its columns.
            path = WriteTable(
                "Expand Level,Room Name,Cost,Duration,Unlock Level\n" +
                "1,Club,100,00:00:05,1\n" +
                "2,Club,200,00:00:06,2\n" +
                "1,SportClub,500,00:00:10,3\n");

            // The key is filled from several columns. Level 1 appears for both Club and SportClub,
            // so the pair is needed to keep all 3 rows apart.
            Dictionary<RoomExpandInfo.Key, RoomExpandInfo> expand = ParserCSV.ParseToDictionaryWithCompositeKey<RoomExpandInfo.Key, RoomExpandInfo>(path);

            Assert.Equal(3, expand.Count);
            Assert.Equal(200, expand[RoomExpandInfo.CreateKey(2, "Club")].cost);
            Assert.Equal(3, expand[RoomExpandInfo.CreateKey(1, "SportClub")].unlockLevel);
            Assert.Equal(TimeSpan.FromSeconds(10), expand[RoomExpandInfo.CreateKey(1, "SportClub")].duration);
        }

        [Fact]
        public void ShippedTablesLoadAndLinkWithoutError()
        {
            // DataTables has a non-public constructor, so Activator is passed true to reach it.
            // Loading and linking every shipped table must log nothing.
            DataTables tables = (DataTables)Activator.CreateInstance(typeof(DataTables), true);

            Assert.Empty(errors);
            // Reading the static instance must not log anything either, so the errors are checked
            // again after it.
            Assert.NotNull(DataTables.instance);
            Assert.Empty(errors);
            Assert.Equal(12, tables.bankShop.rows.Length);
            Assert.True(tables.dailyBonusDays.Length >= 5);
            Assert.NotEmpty(tables.personsPhrases);
            // At least one resource must be enabled and offered as a sport lane quest reward.
            Assert.Contains(tables.balanceData.Storage.Resources, r => !r.Value.disabled && r.Value.availableAsSportLaneQuestReward);
            Assert.True(tables.storageCapacity.Length >= 2);
            Assert.True(tables.sportsmenStorageCapacity.Length >= 2);
        }

        [Fact]
        public void LinkingBindsExercisesPricesBoxesAndSportNames()
        {
            DataTables tables = DataTables.instance;

            // Estate type id 1, expected to be a training machine with three exercise tiers.
            EstateType treadmill = tables.estateTypes[1];
            Assert.Equal(EstateType.Subtype.Training, treadmill.itemType);
            Assert.Equal(3, treadmill.exercises.Length);
            Exercise top = treadmill.exercises.Single(e => e.tier == 3);
            Assert.All(treadmill.exercises, e => Assert.Same(treadmill, e.equipment));
            // After linking, the machine's cardio equals that of its tier-3 exercise, and its
            // price comes from the equipment shop row with the same id.
            Assert.Equal(top.stats.cardio, treadmill.stats.cardio);
            Assert.Equal(tables.equipmentShop.GetRowById(1).GetInt("price", -1), treadmill.price.value);
            Assert.Equal(treadmill.levelRequirement, treadmill.price.level);

            foreach (DailyBonusDay day in tables.dailyBonusDays)
            {
                // Each day is linked to 9 boxes plus a mandatory box that has a random reward.
                Assert.Equal(9, day.boxes.Count);
                Assert.NotNull(day.mandatoryBox);
                Assert.NotNull(day.mandatoryBox.randomReward);
            }

            foreach (SportExercise exercise in tables.sportExercises)
                Assert.Equal(tables.sportsmen[exercise.trainTo].locNameId, exercise.sportLocNameId);
        }

        [Fact]
        public void TextIdsOfTheTablesHaveTextsInEveryLanguage()
        {
            TableData texts = ParserCSV.Parse(ResourcePaths.BalanceTables.localizationText);
            TableData languages = ParserCSV.Parse(ResourcePaths.BalanceTables.localizationLanguages);
            // ToDictionary throws on a repeated key, so a duplicated text id also fails this test.
            Dictionary<string, TableDataRow> byId = texts.rows.ToDictionary(r => r.GetString("id", ""));
            DataTables tables = DataTables.instance;

            List<string> ids = new List<string>();
            ids.AddRange(tables.estateTypes.Values.Select(e => e.locNameId));
            ids.AddRange(tables.exercises.Values.Select(e => e.locNameId));
            ids.AddRange(tables.sportsmen.Values.Select(s => s.locNameId));
            ids.AddRange(tables.resourcesInfo.SelectMany(r => new[] { r.resourceNameLocId, r.resourceDescriptiontLocId }));
            ids.AddRange(tables.sportEquipment.SelectMany(s => new[] { s.name, s.sportEquipRoomLocId }));
            ids.AddRange(tables.sportResources.Select(s => s.name));
            ids.AddRange(tables.wallFloorShopItems.Values.Select(w => w.name));
            ids.AddRange(tables.bankShop.rows.Select(r => r.GetString("name", "")));
            ids.AddRange(tables.assistentHireInfos.Select(a => a.locName));
            // Achievement texts are looked up by the type name plus "Header" or "Message".
            ids.AddRange(tables.rankAchievements.SelectMany(r => new[] { r.type + "Header", r.type + "Message" }));

            foreach (string id in ids)
                Assert.True(byId.ContainsKey(id), "no text for " + id);
            foreach (TableDataRow language in languages.rows)
            {
                // Each language's two ids must match, and every text row must have a non-empty
                // cell in the column named by localizationId.
                Assert.Equal(language.GetString("languageId", ""), language.GetString("localizationId", ""));
                foreach (TableDataRow row in texts.rows)
                    Assert.False(string.IsNullOrEmpty(row.GetString(language.GetString("localizationId", ""), "")), row.GetString("id", "") + " has no text");
            }
        }

        /// <summary>
        /// Table references as a saved object holds them; none stays null to check that null round
        /// trips.
        /// </summary>
        public class SavedRefs
        {
            public EstateType estateType;
            public Exercise exercise;
            public Exercise none;
        }

        [Fact]
        public void ConvertersSaveIdsAndReadBackTheTableInstances()
        {
            DataTables tables = DataTables.instance;
            SavedRefs saved = new SavedRefs { estateType = tables.estateTypes[2], exercise = tables.exercises[104] };

            string json = JsonConvert.SerializeObject(saved);
            SavedRefs loaded = JsonConvert.DeserializeObject<SavedRefs>(json);

            // Rows are written as their bare ids (2 and 104) and null stays null. Reading the JSON
            // back gives the very same table instances, not copies.
            Assert.Equal("{\"estateType\":2,\"exercise\":104,\"none\":null}", json);
            Assert.Same(saved.estateType, loaded.estateType);
            Assert.Same(saved.exercise, loaded.exercise);
            Assert.Null(loaded.none);
        }
    }
}
