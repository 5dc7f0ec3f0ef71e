// The scenes of the game, composed in code as the Unity scene files would hold them: the boot scene with the persistent
// object and the GUI root loader, the main scene with the camera, the rooms and the GUI root, and an empty aux scene.
using System.IO;
using System.Reflection;
using Core;
using Core.Advertisement;
using Core.Loader;
using Core.Network.Core;
using Core.Network.Friends;
using Core.SocialAPI;
using Core.SocialAPI.Networks;
using Data.Room;
using GooglePlayGames;
using Services;
using UnityEngine;
using UnityEngine.EventSystems;
using View;
using View.CameraHelpers;
using View.CustomComponents;
using View.EventHelpers;
using View.PrefabResources;
using View.Rooms;
using View.UI;
using View.UI.OverheadUI;

namespace Start
{
    /// <summary>
    /// Setup must run first: it sets the data path and sign-in identity and registers a builder for
    /// each scene name. The builders below then create each scene's objects in code.
    /// </summary>
    public static class Composition
    {
        public const string bootScene = "Boot";
        public const string mainScene = "Main";
        public const string auxScene = "Aux";
        public const string supportEmail = "support@fitness-club.example";

        public static void Setup(Options options)
        {
            // Without a data path, it falls back to a folder under the system temp path.
            EngineHost.SetPersistentDataPath(options.dataPath ?? Path.Combine(Path.GetTempPath(), "fitness-club"));
            SignInIdentity.id = options.userId;
            // A user without a name is shown by its id.
            SignInIdentity.name = options.userName ?? options.userId;
            SignInIdentity.email = options.email;
            SignInIdentity.friends = options.friends;
            // The lambda captures the server URL so the boot builder has it whenever the scene is
            // built.
            EngineHost.RegisterScene(bootScene, () => BuildBoot(options.serverUrl));
            EngineHost.RegisterScene(mainScene, BuildMain);
            // The aux scene gets a builder that creates nothing.
            EngineHost.RegisterScene(auxScene, () => { });
            Prefabs.Register();
        }

        /// <summary>
        /// Creates a named child under parent and returns the component added to it. Passing false
        /// to SetParent keeps the child's local position, rotation and scale instead of adjusting
        /// them to keep a world pose.
        /// </summary>
        public static T Add<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static void BuildBoot(string serverUrl)
        {
            new GameObject("EventSystem", typeof(EventSystem));

            var loader = new GameObject("_GUIRootLoader", typeof(Canvas)).transform;
            Add<SplashScreenView>(loader, "splash");
            Add<ModalConfirmWindow>(loader, "modalConfirm"); // active in the scene: its Awake binds its buttons and hides it
            // Switched off right after it is added, so it stays hidden until shown.
            Add<SaveConflictView>(loader, "saveConflict").gameObject.SetActive(false);

            var core = new GameObject("_PersistentCore");
            var network = core.AddComponent<NetworkCore>();
            // Settings are made only when a server URL is given: the boot host and its "/boot"
            // path go into a new NetworkCoreSettings. That object is written by reflection into
            // NetworkCore's non-public "settings" field. With no URL, the component is left as
            // added.
            if (!string.IsNullOrEmpty(serverUrl))
            {
                var settings = ScriptableObject.CreateInstance<NetworkCoreSettings>();
                settings.bootHost = serverUrl;
                settings.bootHostURLPath = "/boot";
                typeof(NetworkCore).GetField("settings", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(network, settings);
            }
            core.AddComponent<NetworkController>();
            core.AddComponent<SocialNetworkGooglePlay>();
            core.AddComponent<SocialNetworkGameCenter>();
            core.AddComponent<SocialNetworkFacebook>();
            core.AddComponent<SocialManager>();
            core.AddComponent<FriendsManager>();
            core.AddComponent<Advertisements>();
            // PersistentCore gets the main and aux scene names, the two game mode prefabs, empty
            // preload lists for the first run and for reloads, and the support address.
            var persistent = core.AddComponent<PersistentCore>();
            persistent.mainSceneName = mainScene;
            persistent.auxSceneName = auxScene;
            persistent.gameModesPrefabs = new[] { Prefabs.mainGame, Prefabs.demoLevel };
            persistent.preloadedResourcesFirstTime = new PreloadItem[0];
            persistent.preloadedResourcesReload = new PreloadItem[0];
            persistent.supportEmailAddress = supportEmail;
        }

        static void BuildMain()
        {
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(PhysicsRaycaster), typeof(CameraController));
            camera.tag = "MainCamera";
            // Placed above and behind the origin, tilted 45 degrees down.
            camera.transform.position = new Vector3(0.2f, 5f, -4.8f);
            camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

            var rooms = new GameObject("_Rooms").AddComponent<GameObjectsArray>();
            rooms.array = new[] { Rooms.Club(), Rooms.SportClub() };

            // Must run before the GameObject.Find below, which looks up the "_GUIRoot" object this
            // call creates. Without it, Find returns null and GetComponent throws.
            Gui.Build();

            var storage = new GameObject("StorageRoom").AddComponent<StorageRoomView>();
            storage.tag = "StorageRoom";
            storage.transform.position = new Vector3(-1f, 0f, 0.5f);
            // The storage, board and time quest agent each get an empty "icon_attachment" child.
            new GameObject("icon_attachment").transform.SetParent(storage.transform, false);

            var board = new GameObject("SportLaneQuestBoard").AddComponent<GameObjectsArray>();
            board.tag = "SportLaneQuestBoard";
            board.transform.position = new Vector3(10.5f, 0f, -6.5f);
            new GameObject("icon_attachment").transform.SetParent(board.transform, false);
            // The board holds five planks, plank0 to plank4, each with a LeanTweenTransform.
            board.array = new GameObject[5];
            for (int i = 0; i < board.array.Length; i++)
            {
                board.array[i] = Add<LeanTweenTransform>(board.transform, "plank" + i).gameObject;
            }

            var agent = new GameObject("TimeQuestAgent");
            agent.tag = "TimeQuestAgent";
            agent.transform.position = new Vector3(10.5f, 0f, -4.5f);
            new GameObject("icon_attachment").transform.SetParent(agent.transform, false);

            // The headquarters building in the city: a tap on it opens its window; the achievements window takes the camera to it.
            var hq = new GameObject("HQ", typeof(PointerEventsRouter));
            hq.transform.position = new Vector3(-3f, 0f, 2f);
            var gui = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>();
            gui.rankAchievements.hq = hq;
            // Each tap handler reads onShowByCityClick at tap time, so a listener assigned after
            // the scene is built is still called, and a tap with no listener does nothing.
            hq.GetComponent<PointerEventsRouter>().onPointerClick += e => { if (gui.hq.onShowByCityClick != null) gui.hq.onShowByCityClick(); };

            // The storage building and the sport club's buildings: a tap on the storage, the lane quest board, the time quest agent or the juice bar opens its window.
            storage.gameObject.AddComponent<PointerEventsRouter>().onPointerClick += e => { if (gui.storage.onShowByCityClick != null) gui.storage.onShowByCityClick(); };
            board.gameObject.AddComponent<PointerEventsRouter>().onPointerClick += e => { if (gui.sportLaneQuest.onShowByCityClick != null) gui.sportLaneQuest.onShowByCityClick(); };
            agent.AddComponent<PointerEventsRouter>().onPointerClick += e => { if (gui.sportTimeQuest.onShowByCityClick != null) gui.sportTimeQuest.onShowByCityClick(); };
            var juiceBar = new GameObject("JuiceBar", typeof(PointerEventsRouter));
            juiceBar.transform.position = new Vector3(11.5f, 0f, -2f);
            juiceBar.GetComponent<PointerEventsRouter>().onPointerClick += e => { if (gui.juiceBarLockedView.onShowByCityClick != null) gui.juiceBarLockedView.onShowByCityClick(); };
        }
    }
}
