using System;
using System.Collections.Generic;
using System.IO;
using Core;
using Data.Room;
using Logic.Core;
using Logic.Rooms;
using Logic.Serialization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The rule tests' logic object: the given components as the game-mode logic prefab holds them, on a new game
    /// loaded through SaveGame, with the shipped tables. The logic reports to the persistent object's analytics; the
    /// persistent object's own start (splash, network, scenes) is not part of these rules, so its core is attached to
    /// an inactive object and given the analytics its Awake would create.
    /// </summary>
    public sealed class LogicObject : IDisposable
    {
        class RoomSetup : IRoomSetupDataInfo
        {
            public string name { get; set; }
            public RoomType roomType { get; set; }
            public RoomExpandMode roomExpandMode { get { return RoomExpandMode.Linear; } }
            public RoomCoordinates initialSizeInCells { get { return new RoomCoordinates(4, 4); } }
            public int blockSize { get { return 0; } }
            public RoomCoordinates maxSizeInBlocks { get { return RoomCoordinates.one; } }
        }

        public readonly GameObject logic;
        public readonly SaveGame saveGame;
        readonly string folder;
        readonly PersistentCore previousCore;
        readonly GameObject persistentObject;
        readonly GameObject prefab;
        readonly List<GameObject> reloaded = new List<GameObject>();

        public LogicObject(string name, params Type[] components)
        {
            folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            EngineHost.SetPersistentDataPath(folder);

            previousCore = PersistentCore.instance;
            persistentObject = new GameObject("PersistentCore");
            persistentObject.SetActive(false);
            var core = persistentObject.AddComponent<PersistentCore>();
            typeof(PersistentCore).GetProperty("analytics").GetSetMethod(true).Invoke(core, new object[] { new Core.Analytics.Analytics() });
            typeof(PersistentCore).GetProperty("instance").GetSetMethod(true).Invoke(null, new object[] { core });

            prefab = EngineHost.CreatePrefab(name, go =>
            {
                foreach (var type in components)
                    go.AddComponent(type);
            });
            logic = Create(out saveGame);
            Assert.Equal(SaveGame.LoadResult.Skipped, saveGame.Load(false, false, null));
        }

        GameObject Create(out SaveGame save)
        {
            var created = Object.Instantiate(prefab);
            // The club presenter registers the scene's rooms when it binds, before the load.
            var rooms = created.GetComponent<RoomManager>();
            if (rooms != null)
            {
                rooms.RegisterRooms(new List<IRoomSetupDataInfo>
                {
                    new RoomSetup { name = "Club", roomType = RoomType.Club },
                    new RoomSetup { name = "SportClub", roomType = RoomType.SportClub },
                });
            }
            save = new SaveGame(Path.Combine(folder, "save.json"), created.GetComponents<IPersistent>(), created.GetComponent<IGameCore>());
            return created;
        }

        /// <summary>Writes the save now and loads it into a second logic object, as the next start would.</summary>
        public GameObject SaveAndLoadAgain()
        {
            saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            saveGame.TrySave();
            SaveGame save;
            var other = Create(out save);
            reloaded.Add(other);
            Assert.Equal(SaveGame.LoadResult.Success, save.Load(false, false, null));
            return other;
        }

        public void Dispose()
        {
            foreach (var other in reloaded)
                Object.DestroyImmediate(other);
            Object.DestroyImmediate(logic);
            Object.DestroyImmediate(prefab);
            Object.DestroyImmediate(persistentObject);
            typeof(PersistentCore).GetProperty("instance").GetSetMethod(true).Invoke(null, new object[] { previousCore });
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
