using System;
using System.Collections.Generic;
using System.IO;
using Core.EventSystem;
using Logic.Serialization;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests
{
    // Logged errors (a failed load logs one) are seen by every log listener: run with the engine tests.
    [Collection("Engine")]
    public class CoreTests : IDisposable
    {
        // Test doubles for the save: a quest shared between blocks, persons of two classes kept in a
        // list of the base class, and a persistent holding two blocks.

        [JsonObject(IsReference = true)]
        public class TestQuest
        {
            public int goal;
        }

        public class TestPerson
        {
            public string name;
            public TestQuest quest;
        }

        public class TestVisitor : TestPerson
        {
            public int visits;
        }

        public class TestPersistent : IPersistent
        {
            public readonly List<string> calls;
            readonly string name;
            readonly Type type;
            public object data;

            public TestPersistent(string name, Type type, List<string> calls)
            {
                this.name = name;
                this.type = type;
                this.calls = calls;
            }

            public string propertyName
            {
                get { return name; }
            }

            public Type propertyType
            {
                get { return type; }
            }

            public void InitDefaultData()
            {
                calls.Add("default " + name);
                data = null;
            }

            public bool Deserialize(object obj)
            {
                calls.Add("read " + name);
                data = obj;
                return obj != null;
            }

            public object Serialize()
            {
                return data;
            }

            public void OnPreLoad()
            {
                calls.Add("preload " + name);
            }

            public void OnLoaded(bool success)
            {
                calls.Add("loaded " + name + " " + success);
            }

            public void OnPostLoad(TimeSpan timePassedSinceSave)
            {
                calls.Add("postload " + name);
            }

            public void OnLoadSkipped()
            {
                calls.Add("skipped " + name);
            }
        }

        public class TestMultiPersistent : IPersistent, IPersistentMulti
        {
            public readonly TestPersistent[] blocks;
            int current;

            public TestMultiPersistent(params TestPersistent[] blocks)
            {
                this.blocks = blocks;
            }

            public bool MoveNext()
            {
                if (current + 1 >= blocks.Length)
                {
                    return false;
                }
                current++;
                return true;
            }

            public void Reset()
            {
                current = 0;
            }

            public string propertyName
            {
                get { return blocks[current].propertyName; }
            }

            public Type propertyType
            {
                get { return blocks[current].propertyType; }
            }

            public void InitDefaultData()
            {
                blocks[current].InitDefaultData();
            }

            public bool Deserialize(object obj)
            {
                return blocks[current].Deserialize(obj);
            }

            public object Serialize()
            {
                return blocks[current].Serialize();
            }

            public void OnPreLoad()
            {
                blocks[current].OnPreLoad();
            }

            public void OnLoaded(bool success)
            {
                blocks[current].OnLoaded(success);
            }

            public void OnPostLoad(TimeSpan timePassedSinceSave)
            {
                blocks[current].OnPostLoad(timePassedSinceSave);
            }

            public void OnLoadSkipped()
            {
                blocks[current].OnLoadSkipped();
            }
        }

        public class TestPingEvent : StaticEvent<TestPingEvent.Delegate, int>
        {
            public delegate void Delegate(int value);
        }

        public class TestPongEvent : StaticEvent<TestPongEvent.Delegate, int>
        {
            public delegate void Delegate(int value);
        }

        readonly string folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        readonly List<string> calls = new List<string>();

        string savePath { get { return Path.Combine(folder, "savegame.json"); } }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        // persons (List<TestPerson>), then a two-block persistent: quests (List<TestQuest>), counter (int).
        IPersistent[] CreatePersistents()
        {
            return new IPersistent[]
            {
                new TestPersistent("persons", typeof(List<TestPerson>), calls),
                new TestMultiPersistent(new TestPersistent("quests", typeof(List<TestQuest>), calls), new TestPersistent("counter", typeof(int), calls)),
            };
        }

        [Fact]
        public void SaveWrittenAndLoadedBackRestoresEachBlock()
        {
            var persistents = CreatePersistents();
            var saveGame = new SaveGame(savePath, persistents, null);
            int created = 0;
            saveGame.onSaveGameCreated += () => created++;

            Assert.Equal(SaveGame.LoadResult.Skipped, saveGame.Load(false, false, null));
            Assert.Equal(new[] { "default persons", "default quests", "default counter", "skipped persons", "skipped quests", "skipped counter" }, calls);

            var quest = new TestQuest { goal = 7 };
            ((TestPersistent)persistents[0]).data = new List<TestPerson> { new TestVisitor { name = "Ann", quest = quest, visits = 3 }, new TestPerson { name = "Bob" } };
            var multi = (TestMultiPersistent)persistents[1];
            multi.blocks[0].data = new List<TestQuest> { quest };
            multi.blocks[1].data = 42;

            saveGame.TrySave();
            Assert.False(File.Exists(savePath));
            saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            saveGame.TrySave();
            saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            saveGame.TrySave();
            Assert.True(File.Exists(savePath));
            Assert.Equal(1, created);

            calls.Clear();
            var loaded = CreatePersistents();
            var loadedGame = new SaveGame(savePath, loaded, null);
            Assert.Equal(SaveGame.LoadResult.Success, loadedGame.Load(false, false, null));
            Assert.True(loadedGame.isSaveGameExists);
            Assert.Equal(new[]
            {
                "preload persons", "preload quests", "preload counter",
                "read persons", "read quests", "read counter",
                "loaded persons True", "loaded quests True", "loaded counter True",
                "postload persons", "postload quests", "postload counter",
            }, calls);

            var persons = (List<TestPerson>)((TestPersistent)loaded[0]).data;
            var visitor = Assert.IsType<TestVisitor>(persons[0]);
            Assert.Equal("Ann", visitor.name);
            Assert.Equal(3, visitor.visits);
            Assert.IsType<TestPerson>(persons[1]);
            var quests = (List<TestQuest>)((TestMultiPersistent)loaded[1]).blocks[0].data;
            Assert.Same(visitor.quest, quests[0]);
            Assert.Equal(7, quests[0].goal);
            Assert.Equal(42, ((TestMultiPersistent)loaded[1]).blocks[1].data);
        }

        [Fact]
        public void CorruptOrTooNewSaveLoadsAsFailedAndIsNotOverwritten()
        {
            Directory.CreateDirectory(folder);
            var tooNew = "{\"version\":" + (Data.Serialization.currentSerializationVersion + 1) + ",\"saveTime\":\"2020-01-01T00:00:00Z\",\"persons\":[]}";
            foreach (var content in new[] { "{\"version\":", tooNew })
            {
                File.WriteAllText(savePath, content);
                calls.Clear();
                var saveGame = new SaveGame(savePath, CreatePersistents(), null);

                Assert.Equal(SaveGame.LoadResult.Failed, saveGame.Load(false, false, null));
                Assert.Contains("loaded persons False", calls);
                Assert.DoesNotContain("postload persons", calls);
                Assert.False(saveGame.isSaveEnabled);

                saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                saveGame.TrySave();
                Assert.Equal(content, File.ReadAllText(savePath));
            }
        }

        [Fact]
        public void StaticEventReachesSubscribersOnItsOwnChannelOnly()
        {
            var received = new List<int>();
            Action<int> onPing = value => received.Add(value);
            TestPingEvent.Event += onPing;

            TestPongEvent.Send(1);
            StaticEvent<TestPingEvent.Delegate, int>.Send(2);
            TestPingEvent.Event -= onPing;
            TestPingEvent.Send(3);

            Assert.Equal(new[] { 2 }, received);
        }
    }
}
