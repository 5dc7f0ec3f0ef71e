// The rooms of the main scene, composed as the scene file would hold them: the club (a block grid room that grows by
// blocks) and the sport club (a room that grows in a line), each with its room conductor and the zones characters use.
using Data.Room;
using UnityEngine;
using View.EventHelpers;
using View.Rooms;
using View.Rooms.BlockGridRoom;
using View.Rooms.LinearExpandRoom;

namespace Start
{
    public static class Rooms
    {
        public static GameObject Club()
        {
            var room = new GameObject("Club");
            var view = room.AddComponent<BlockGridRoomView>();
            Setup(room, RoomType.Club, RoomExpandMode.BlockGrid, new RoomCoordinates(4, 4), 4, new RoomCoordinates(2, 2),
                Zone("visitor_spawn", 0, 0), Zone("visitor_despawn", 0, 0), Zone("visitor_lobby", 1, 1),
                Zone("passerby_spawn", 3, 0), Zone("assistantClients_spawn", 0, 3));
            view.roomPartFloorPrefabs = Variations(Part("floor", RoomView.roomFloorTag, typeof(RoomFloor), typeof(TiledSpriteRenderer)));
            view.roomPartRoofPrefabs = Variations(Part("roof", RoomView.roomRoofTag, typeof(PointerEventsRouter)));
            view.roomPartWallCenterPrefabs = Variations(Part("wall", RoomView.roomWallTag, typeof(TiledSpriteRenderer)));
            view.roomPartLockedNearBlockPrefab = Variations(Part("lockedBlock", "Untagged"));
            view.roomPartExpandMarkerPrefab = Part("expandMarker", "Untagged", typeof(PointerEventsRouter));
            return room;
        }

        public static GameObject SportClub()
        {
            var room = new GameObject("SportClub");
            // A hall in metre cells beside the club: its length runs to the left of the screen from its entrance (x 11), so
            // that its bench, where the sportsmen presenter points the camera (4.6, -3.7), lies inside it, and so does the
            // camera when it shows a sportsman on the right of the screen, beside the sportsmen list.
            room.transform.position = new Vector3(11f, 0f, -7f);
            room.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
            var look = new GameObject("home_look");
            look.transform.SetParent(room.transform, false);
            look.transform.localPosition = new Vector3(2f, 0f, 3f);
            var view = room.AddComponent<LinearExpandRoomView>();
            Setup(room, RoomType.SportClub, RoomExpandMode.Linear, new RoomCoordinates(0, 10), 10, new RoomCoordinates(1, 1),
                Zone("sportsman_spawn", 0, 0), Zone("sportsman_despawn", 0, 0), Zone("sportsman_lobby", 1, 1), Zone("sportsman_idle", 2, 2));
            room.GetComponent<RoomConductor>().coordsMapper = new CoordsMapper { cellSize = 1f };
            var floor = new GameObject("floor", typeof(RoomFloor));
            floor.tag = RoomView.roomFloorTag;
            floor.transform.SetParent(room.transform, false);
            view.partRoots = new Transform[0];
            return room;
        }

        static void Setup(GameObject room, RoomType type, RoomExpandMode mode, RoomCoordinates initialSize, int blockSize, RoomCoordinates maxBlocks, params RoomConductor.Zone[] zones)
        {
            var conductor = room.GetComponent<RoomConductor>();
            conductor.roomSetupDataInfo = new RoomConductor.RoomSetupData
            {
                name = room.name,
                roomType = type,
                roomExpandMode = mode,
                initialSizeInCells = initialSize,
                blockSize = blockSize,
                maxSizeInBlocks = maxBlocks
            };
            conductor.zones = zones;
        }

        static RoomConductor.Zone Zone(string name, int x, int y)
        {
            return new RoomConductor.Zone { name = name, origin = new RoomCoordinates(x, y), size = new RoomCoordinates(1, 1) };
        }

        static GameObject Part(string name, string tag, params System.Type[] components)
        {
            return EngineHost.CreatePrefab(name, part =>
            {
                part.tag = tag;
                foreach (var type in components)
                {
                    part.AddComponent(type);
                }
            });
        }

        static BlockGridRoomView.PrefabWithVariations Variations(GameObject prefab)
        {
            return new BlockGridRoomView.PrefabWithVariations { prefabs = new[] { prefab } };
        }
    }
}
