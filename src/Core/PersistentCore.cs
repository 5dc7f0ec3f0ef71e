using UnityEngine;
using UnityEngine.SceneManagement;
using Core.Assets;
using System.Collections;
using System.Collections.Generic;

using Data;
using Core.Network;
using Core.SocialAPI;
using Logic.Serialization;
using Core.Network.Friends;

using Random = UnityEngine.Random;
using Core.Loader;
using Core.Analytics;
using View.UI;
using Debug = UnityEngine.Debug;
using InspectorHelpers;
using System.Linq;
using System;

namespace Core
{
    [RequireComponent(typeof(NetworkController))]
    [AddComponentMenu("Kingdom/Core/Persistent Core")]
    [DisallowMultipleComponent]
    public class PersistentCore : MonoBehaviour
    {
        #region Static/Singleton
        // Even though I know this violates the SOLID principles, I cannot think of
        // any alternative mechanism to provide easy access to key game services for
        // every controller and manager and script.
        //
        // Hopefully the SOLID-sacrilege inherent in this is contained or mitigated
        // to an acceptable degree by only exposing the read side of these values
        // and having the write side be protected by this class.
        //
        public static PersistentCore instance { get; private set; }
        public static GlobalState globalState { get; private set; }
        public static GameMode gameMode { get; private set; }
        public static DemoLevelSource demoLevelSource { get; private set; }
        public NetworkController networkController { get; private set; }
        public Analytics.Analytics analytics { get; private set; }
        public IAP.IAPManager iapManager { get; private set; }
        public SocialAPI.ISocialManager socialManager { get; private set; }
        public Network.Friends.IFriendsManager friendsManager { get; private set; }
        #endregion

        #region Public Data Members - Populated via Inspector
        public string mainSceneName;
        public string auxSceneName;

        public float auxSceneLoadDelay = 1.0f;
        public float auxScenePostLoadDelay = 1.0f;

        [ResourceSelector(typeof(GameObject))]
        [ReorderableList(LabelsEnumType = typeof(GameMode))]
        public string[] gameModesPrefabs;

        [ReorderableList]
        public PreloadItem[] preloadedResourcesFirstTime;

        [ReorderableList]
        public PreloadItem[] preloadedResourcesReload;

        public float splashScreenTipDelay = 1.5f;

        public string iosAppId;
        public string supportEmailAddress;

        public SaveConflictView saveConflictView
        {
            get { return (guiRoot != null ? guiRoot.GetComponentInChildren<SaveConflictView>(true) : null); }
        }

        public SplashScreenView splashScreenView
        {
            get
            {
                return (guiRoot != null ? guiRoot.GetComponentInChildren<SplashScreenView>(true) : null);
            }
        }

        public bool silentStartupNetworkErrors = false;

        public bool modalMessagesQueueEmpty
        {
            get { return (modalConfirmQueue.Count == 0); }
        }

        public bool modalMessagesWindowShown
        {
            get { return modalConfirmWindow.gameObject.activeSelf; }
        }

        ModalConfirmWindow modalConfirmWindow
        {
            get { return (guiRoot != null ? guiRoot.GetComponentInChildren<ModalConfirmWindow>(true) : null); }
        }
        #endregion


        #region Unity Callbacks
        void Awake()
        {
            // Raising exceptions in asserts cause problems during the DataTable initialization failure case
            UnityEngine.Assertions.Assert.raiseExceptions = CoreDebugHacks.assertRaisesException;

            UnityEngine.Debug.Log(">>> PersistentCore.Awake(): Begin.");

            analytics = new Analytics.Analytics();

            if (Logic.Serialization.SaveGame.Exists(FileSystem.ResourcePaths.Persistent.saveGameFullPath))
            {
                analytics.GameEvent("Startup: Existing User");
            }
            else
            {
                analytics.GameEvent("Startup: New User");
            }

            analytics.GameEvent("Load: Persistent Awake: Begin", "Time", Time.realtimeSinceStartup);

            if (instance != null)
            {
                UnityEngine.Debug.LogErrorFormat("Duplicate PersistentCore ('{0}'). This is not supported yet!", gameObject.name);
                Destroy(gameObject);
            }
            else
            {
                instance = this;
                DontDestroyOnLoad(gameObject);

                gameMode = GameMode.MainGame; // This mode is used until a save file exists and the real game mode is determined by it

                // Load DataTables before anything else since they are used during static class initialization.
                DataTables dataTables = null;
                try
                {
                    dataTables = DataTables.instance;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogErrorFormat("Failed to init/load DataTables. Exception:\n\n{0}", ex.ToString());
                    analytics.GameEvent("Load Data Tables failed", "Error", ex.Message);
                    Quit(true);
                }

                DecideQuality();

                guiRoot = GameObject.Find(guiRootObjectScenePath);

                networkController = GetComponent<NetworkController>();
                iapManager = new IAP.IAPManager(dataTables.iapEntries);
                socialManager = GetComponent<ISocialManager>();
                friendsManager = GetComponent<IFriendsManager>();

                splashScreenView.versionText = string.Format(splashScreenView.versionText, Application.version);

                analytics.GameEvent("Load: Persistent Awake: End", "Time", Time.realtimeSinceStartup);

                UnityEngine.Debug.Log(">>> PersistentCore.Awake(): End.");
            }
        }

        // Use this for initialization
        void Start()
        {
            if (gameObject != null)
            {
                UnityEngine.Debug.Log(">>> PersistentCore.Start(): Start.");

                analytics.GameEvent("Load: Persistent Start: Begin", "Time", Time.realtimeSinceStartup);

                globalState = GlobalState.Startup;
                SetRandomSplashTip();
                splashScreenView.progressOn = true;
                splashScreenView.progressValue = 0.0f;
                QueueLoadRequests();

                if (Logic.Serialization.SaveGame.Exists(FileSystem.ResourcePaths.Persistent.saveGameFullPath))
                {
                    StartCoroutine(LoadAuxSceneJob());
                    StartCoroutine(InitializeNetworkOnStartupJob());
                }
                else
                {
                    analytics.GameEvent("Load: Network Quick Init", "Time", Time.realtimeSinceStartup);

                    // This is done earlier than it should to ensure that the
                    // connection object exists before anything else tries to use
                    // it in their start calls.
                    if (!networkController.QuickInit())
                    {
                        fatalError = true; // Show fatal error dialog when this frame's update is over
                        return;
                    }

                    LoadMainSceneAndStartGame();
                }

                analytics.GameEvent("Load: Persistent Start: End", "Time", Time.realtimeSinceStartup);

                UnityEngine.Debug.Log(">>> PersistentCore.Start(): End.");
            }
        }

        void OnDestroy()
        {
            if (object.ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }

        private void OnApplicationQuit()
        {
            analytics.GameEvent("Application Quit", "Time", Time.realtimeSinceStartup);
            DestroyMainGameObject();
        }

        void Update()
        {
            if (iapManager != null)
            {
                iapManager.Update();
            }
        }

        void LateUpdate()
        {
            if (reloadRequested)
            {
                UnityEngine.Debug.LogFormat(">>> Game reload requested. Game mode requested: {0}, Demo level source: {1}", gameMode, demoLevelSource);

                reloadRequested = false;

                instance.networkController.CancelAllInGameOperations();
                instance.friendsManager.CancelAllInGameOperations();
                DestroyMainGameObject();

                SceneManager.UnloadScene(mainSceneName);

                globalState = GlobalState.Startup;
                splashScreenView.progressOn = true;
                splashScreenView.progressValue = 0.0f;

                if (fullReload && Logic.Serialization.SaveGame.Exists(FileSystem.ResourcePaths.Persistent.saveGameFullPath))
                {
                    StartCoroutine(InitializeNetworkOnStartupJob());
                }
                else
                {
                    LoadMainSceneAndStartGame();
                }
                fullReload = false;
            }
            else if (fatalError)
            {
                // All items are not loaded, but we give up on it.
                splashScreenView.progressOn = false;
                // Dialog should be shown by the code that set this flag to true.
            }
            else if (preloadData != null && (globalState == GlobalState.Startup || globalState == GlobalState.Loading))
            {
                if (preloadData.Count > 0)
                {
                    float sumOfRequestProgress = preloadData.Sum(x => x.request == null ? 0.0f : x.request.progress);
                    int itemsToBeWaitedFor = preloadData.Sum(x => x.item.delayStartupUntilLoaded ? 1 : 0);

                    if (itemsToBeWaitedFor > 0)
                    {
                        splashScreenView.progressOn = true;
                        SetProgress(0, sumOfRequestProgress / itemsToBeWaitedFor);
                    }
                }
                else
                {
                    splashScreenView.progressOn = false;
                }
            }
        }
        #endregion

        #region Public API
        //Usage: PersistentCore.instance.OpenApplicationMarketPage();
        public void OpenApplicationMarketPage()
        {
            var url = string.Empty;

#if UNITY_ANDROID
            url = string.Format("http://play.google.com/store/apps/details?id={0}", WWW.EscapeURL(Application.bundleIdentifier));
#elif UNITY_IPHONE
            url = string.Format("http://itunes.apple.com/app-id{0}", iosAppId);
#endif

            instance.analytics.GameEvent("Open Application Market Page", "URL", url);

            if (url != null && url != string.Empty)
            {
                Application.OpenURL(url);
            }
        }

        public void QueueModalConfirmMessage(
            string header,
            string text,
            System.Action onConfirm,
            string okButtonText = "OK",
            System.Action onCancel = null,
            string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            // Queue message for showing
            modalConfirmQueue.Add(new ModalConfirmQueueItem(header, text, onConfirm, okButtonText, onCancel, cancelButtonText, iconType));

            // If message window is not open, display this message
            // Otherwise it waits its turn
            if (modalConfirmQueue.Count == 1)
            {
                QueueFirstModalConfirmMessage();
            }
        }

        public static void Quit(bool isCriticalError)
        {
            instance.analytics.GameEvent("Quit", "IsCriticalError", (isCriticalError ? 1 : 0));
            Application.Quit();
        }

        // mode           - What mode to switch to.
        // demoLevelSource - Can outsiders see some, none or all demo levels?
        public static void ScheduleGameModeSwitching(GameMode mode, DemoLevelSource demoLevelSource = DemoLevelSource.FromFile)
        {
            if (instance.reloadRequested == false)
            {
                PersistentCore.gameMode = mode;
                PersistentCore.demoLevelSource = demoLevelSource;
                instance.SetRandomSplashTip();
                instance.splashScreenView.Show(() => { instance.reloadRequested = true; }, immediately: false);
            }
        }


        /// <summary>
        /// Schedules the full reload.
        /// </summary>
        public static void ScheduleFullReload()
        {
            if (instance.reloadRequested == false)
            {
                instance.SetRandomSplashTip();
                instance.splashScreenView.Show(() =>
                    {
                        instance.reloadRequested = true;
                        instance.fullReload = true;
                    },
                    immediately: false);
            }
        }


        public void ContactSupport(string subject, string body)
        {
            if (supportEmailAddress != null && supportEmailAddress != string.Empty)
            {
                Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}",
                    supportEmailAddress, MyEscapeURL(subject), MyEscapeURL(body)));
            }
        }


        public void NotifyGameStarted(bool isFreshInstall)
        {
            UnityEngine.Debug.LogFormat(">>> NotifyGameStarted: Begin. Fresh Install: {0} Frame: {1}", isFreshInstall, Time.frameCount);

            analytics.GameEvent("Load: Game Started: Begin", new GameEventParam[] { new GameEventParam("Time", Time.realtimeSinceStartup), new GameEventParam("Fresh Install", isFreshInstall ? 1 : 0) });

            if (isFreshInstall == false && gameMode == GameMode.MainGame)
            {
                networkController.StartInGameJobs(FileSystem.ResourcePaths.Persistent.saveGameFullPath);
                friendsManager.StartInGameJobs();
            }
            globalState = GlobalState.Game;

            if (numberOfLoads == 1 && gameMode == GameMode.MainGame)
            {
                // If the aux scene load job has not even been started, we need to start it again.
                // To do this, we will simply start it up from here. If the job is in progress, it is likely
                // started to load immediately and out of synch so that this time there will be no real
                // lag before the transition anymore.
                if (auxSceneLoadRequest == null)
                {
                    StartCoroutine(LoadAuxSceneJob());
                }
                else
                {
                    activateAuxScene = true;
                }
            }

            splashScreenView.progressOn = false;

            if (numberOfLoads == 1 && gameMode == GameMode.MainGame)
            {
                splashScreenView.Hide
                (() =>
                {
                    UnityEngine.Debug.Log(">>> Splash screen deactivated!");
                    analytics.GameEvent("Load: Closed Splash Screen", "Time", Time.realtimeSinceStartup);
                },
                false);
            }
            else
            {
                splashScreenView.Hide(null, false);
            }

            analytics.GameEvent("Load: Game Started: End", new GameEventParam[] { new GameEventParam("Time", Time.realtimeSinceStartup), new GameEventParam("Fresh Install", isFreshInstall ? 1 : 0) });
            UnityEngine.Debug.Log(">>> NotifyGameStarted: End.");
        }


        public void NotifySaveGameCreated()
        {
            UnityEngine.Debug.LogFormat(">>> NotifySaveGameCreated: Start. Frame: {0}", Time.frameCount);

            analytics.GameEvent("Load: New Save Game Created: Begin", "Time", Time.realtimeSinceStartup);

            if (gameMode == GameMode.MainGame)
            {
                networkController.StartInGameJobs(FileSystem.ResourcePaths.Persistent.saveGameFullPath);
                friendsManager.StartInGameJobs();
            }

            // The aux scene job may still be in its delay (the first save can come in the game's
            // first frame); it reads the flag once its load is queued.
            activateAuxScene = true;

            analytics.GameEvent("Load: New Save Game Created: End", "Time", Time.realtimeSinceStartup);
            UnityEngine.Debug.Log(">>> NotifySaveGameCreated: End.");
        }
        #endregion


        #region Private - Members
        private static readonly string guiRootObjectScenePath = "/_GUIRootLoader";

        private class ModalConfirmQueueItem
        {
            public string header;
            public string text;
            public string okButtonText;
            public string cancelButtonText;
            public System.Action onConfirm;
            public System.Action onCancel;
            public ModalConfirmWindow.IconType iconType;

            public ModalConfirmQueueItem(string header, string text, System.Action onConfirm, String okButtonText, System.Action onCancel, String cancelButtonText, ModalConfirmWindow.IconType iconType)
            {
                this.header = header;
                this.text = text;
                this.onConfirm = onConfirm;
                this.okButtonText = okButtonText;
                this.onCancel = onCancel;
                this.cancelButtonText = cancelButtonText;
                this.iconType = iconType;
            }
        }
        private List<ModalConfirmQueueItem> modalConfirmQueue = new List<ModalConfirmQueueItem>(8);

        // Flag indicating that an unrecoverable error has occurred in the presentation layer.
        // At this point the game has to be killed as there is no other other way.
        private bool fatalError = false;
        private bool reloadRequested = false;
        private bool fullReload = false;
        private bool activateAuxScene = false;

        private class PreloadItemRuntimeData
        {
            public PreloadItem item;
            public AsyncOperation request;

            public PreloadItemRuntimeData(PreloadItem item)
            {
                this.item = item;
                this.request = null;
            }

            public PreloadItemRuntimeData(PreloadItem item, AsyncOperation request)
            {
                this.item = item;
                this.request = request;
            }
        }

        private GameObject activeMainGameObject = null;
        private int numberOfLoads = 0;                      // How many times the game scene has been loaded so far
        // Set to lists of resource paths to load and wait for when the game scene is started loading
        private List<PreloadItemRuntimeData> preloadData = null;
        private System.Collections.IEnumerator queueLoadRequestsJob = null;
        private AsyncOperation auxSceneLoadRequest = null;
        private GameObject guiRoot = null;

        private static readonly float[] progressSteps = new[]
        {
            1.0f,
        };
        #endregion

        #region Private - Utilities
        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        /// <summary>
        /// Sets the fixed quality level.
        /// </summary>
        private void DecideQuality()
        {
            int qualityLevel = 1;

            QualitySettings.SetQualityLevel(qualityLevel);
        }

        private void QueueFirstModalConfirmMessage()
        {
            if (modalConfirmQueue.Count > 0)
            {
                var item = modalConfirmQueue[0];

                modalConfirmWindow.Show(
                    item.header,
                    item.text,
                    OnModalMessageConfirm,
                    item.okButtonText,
                    item.onCancel != null ? OnModalMessageCancel : (System.Action)null,
                    item.cancelButtonText,
                    item.iconType);
            }
        }

        void DestroyMainGameObject()
        {
            if (activeMainGameObject != null)
            {
                GameObject x = activeMainGameObject;
                activeMainGameObject = null;
                DestroyImmediate(x);
            }
        }


        void OnModalMessageConfirm()
        {
            var confirmCallback = modalConfirmQueue[0].onConfirm;

            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();

            if (confirmCallback != null)
            {
                confirmCallback.Invoke();
            }
        }


        void OnModalMessageCancel()
        {
            var cancelCallback = modalConfirmQueue[0].onCancel;

            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();

            if (cancelCallback != null)
            {
                cancelCallback.Invoke();
            }
        }
        #endregion

        #region Private - Job Controllers
        private IEnumerator InitializeNetworkOnStartupJob()
        {
            if (!silentStartupNetworkErrors)
            {
                yield return new WaitForSeconds(1.5f);
            }

            analytics.GameEvent("Load: Network Init and Sync: Begin", "Time", Time.realtimeSinceStartup);

            // To prevent slow, offline startup after an update, this coroutine is also used to intersperse
            // asynchronous client-server startup synch calls so that they happen in parallel with resource loading.
            // This way any possible network-related pauses are less noticeable than if they were handled in sequence.

            StartupSynchronizationStatus result = StartupSynchronizationStatus.InitializationFailedQuit;
            bool resultSet = false;

            networkController.StartupLoginAndSync(FileSystem.ResourcePaths.Persistent.saveGameFullPath, silentStartupNetworkErrors, (status) => { result = status; resultSet = true; });

            yield return new WaitUntil(() => resultSet);

            switch (result)
            {
                case StartupSynchronizationStatus.OK:
                    analytics.GameEvent("Load: Network Init and Sync: End", "Time", Time.realtimeSinceStartup);
                    LoadMainSceneAndStartGame();
                    break;

                case StartupSynchronizationStatus.InitializationFailedContinue:
                    analytics.GameEvent("Load: Network Init and Sync: End", "Time", Time.realtimeSinceStartup);
                    LoadMainSceneAndStartGame();
                    break;

                case StartupSynchronizationStatus.InitializationFailedRetry:
                    networkController.StartCoroutine(InitializeNetworkOnStartupJob());
                    break;

                case StartupSynchronizationStatus.InitializationFailedQuit:
                    fatalError = true; // Show fatal error dialog when this frame's update is over
                    Quit(true);
                    break;

                case StartupSynchronizationStatus.InitializationFailedWaitForever:
                    fatalError = true; // Show final error only
                    while (true)
                    {
                        yield return null;
                    }
                    // Cannot arrive here

                default:
                    Debug.LogError("Unknown status: " + result);
                    break;
            }
        }


        private void QueueLoadRequests()
        {
            if (queueLoadRequestsJob == null)
            {
                if (preloadData == null)
                {
                    PreloadItem[] source = (numberOfLoads == 0) ? preloadedResourcesFirstTime : preloadedResourcesReload;
                    preloadData = new List<PreloadItemRuntimeData>(source.Length + 2);

                    if (source.Length > 0)
                    {
                        foreach (var x in source)
                        {
                            preloadData.Add(new PreloadItemRuntimeData(x));
                        }
                    }

                    // Append special loading items to list
                    preloadData.Add(new PreloadItemRuntimeData(new PreloadItem(PreloadItem.ItemType.Scene, mainSceneName, false, false, true)));

                    if ((int)gameMode < gameModesPrefabs.Length && gameModesPrefabs[(int)gameMode] != null)
                    {
                        preloadData.Add(new PreloadItemRuntimeData(new PreloadItem(PreloadItem.ItemType.Resource, gameModesPrefabs[(int)gameMode], true, false, true)));
                    }
                }

                queueLoadRequestsJob = QueueLoadRequestsJob();
                StartCoroutine(queueLoadRequestsJob);
            }
        }


        private IEnumerator QueueLoadRequestsJob()
        {
            // Start preload items as necessary...
            CheckAndQueuePreloads(forceActivation: true);

            queueLoadRequestsJob = null;
            yield break;
        }

        private void CheckAndQueuePreloads(bool forceActivation = true)
        {
            bool earlierItemStillNotReady = false;

            foreach (var x in preloadData)
            {
                if (earlierItemStillNotReady && x.item.waitForPrevious)
                {
                    // Don't load until a previous, blocking item is ready
                    break;
                }

                if (x.request == null)
                {
                    // Queue BG load if not queued yet
                    if (x.item.itemType == PreloadItem.ItemType.Resource)
                    {
                        Debug.LogFormat("Queuing BG load of resource: '{0}...", x.item.resourcePath);
                        x.request = Resources.LoadAsync(x.item.resourcePath);
                        x.request.allowSceneActivation = true;
                    }
                    else if (x.item.itemType == PreloadItem.ItemType.Scene)
                    {
                        Debug.LogFormat("Queuing BG load of scene: '{0}'...", x.item.resourcePath);
                        x.request = SceneManager.LoadSceneAsync(x.item.resourcePath, LoadSceneMode.Additive);
                        x.request.allowSceneActivation = false;
                    }
                }

                if (x.request != null)
                {
                    if (forceActivation)
                    {
                        // Allow this item to activate once it is real loaded.
                        x.request.allowSceneActivation = true;
                    }
                }

                // Stop queuing if not ready yet
                if (!earlierItemStillNotReady)
                {
                    earlierItemStillNotReady = !(x.request.isDone);
                }
            }
        }

        private void LoadMainSceneAndStartGame()
        {
            analytics.GameEvent("Load: Main Scene And Start Game", "Time", Time.realtimeSinceStartup);

            if (globalState != GlobalState.Startup)
            {
                Debug.LogErrorFormat("Unexpected global state ({0}) when starting loading game.", globalState);
            }
            globalState = GlobalState.Loading;
            QueueLoadRequests();

            StartCoroutine(LoadMainSceneAndStartGameJob());
        }

        private IEnumerator LoadMainSceneAndStartGameJob()
        {
            if (!fatalError) // Nothing we can do if this is set, so don't fight it.
            {
                analytics.GameEvent("Load: Main Scene Job: Begin", "Time", Time.realtimeSinceStartup);

                if (queueLoadRequestsJob != null)   // Wait until the other, queueLoadRequestsJob-launching job is complete
                {
                    yield return new WaitUntil(() => queueLoadRequestsJob == null);
                }

                // Find main scene load request
                AsyncOperation mainSceneLoadRequest = preloadData.Where(x => x.request != null && x.item.itemType == PreloadItem.ItemType.Scene && x.item.resourcePath == mainSceneName).Select(x => x.request).FirstOrDefault();
                while (mainSceneLoadRequest == null)
                {
                    // Try again later (BG preload job may not be enqueued yet).
                    yield return null;

                    // Find main scene load request
                    mainSceneLoadRequest = preloadData.Where(x => x.request != null && x.item.itemType == PreloadItem.ItemType.Scene && x.item.resourcePath == mainSceneName).Select(x => x.request).FirstOrDefault();
                }

                Debug.LogFormat(">>> Allowing main scene activation after load. Frame: {0}", Time.frameCount);
                mainSceneLoadRequest.allowSceneActivation = true;

                while (!mainSceneLoadRequest.isDone)
                {
                    Debug.LogFormat(">>> Waiting until main scene loading is done (can take up to ~1-2 min in Editor). Frame: {0}.", Time.frameCount);
                    yield return new WaitUntil(() => mainSceneLoadRequest.isDone);
                }

                // In Unity 5.3.4, there is currently no way to specify which scene to activate. It automatically
                // picks the most recently loaded scene.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(mainSceneName));
                Debug.LogFormat(">>> Main scene activated. Frame: {0}", Time.frameCount);

                if (numberOfLoads == 0)
                {
                    analytics.GameEvent("Load: Main Scene Job: Main Scene Loaded", "Time", Time.realtimeSinceStartup);
                }
                numberOfLoads++;

                while (preloadData.Any(x => x.item.delayStartupUntilLoaded && (x.request == null || !x.request.isDone)))
                {
                    // Try again later (check don't activate quickly after something has already loaded as
                    // queueLoadRequestsJob and LoadMainSceneAndStartGameJob can run in parallel)
                    yield return null;
                    CheckAndQueuePreloads(forceActivation: true);
                }

                analytics.GameEvent("Load: Main Scene Job: Preloads Loaded", "Time", Time.realtimeSinceStartup);

                splashScreenView.progressText = string.Empty;

                GameObject mainGameObjectPrefab = null;
                if (gameMode < (GameMode)gameModesPrefabs.Length && gameModesPrefabs[(int)gameMode] != null)
                {
                    Debug.LogFormat(">>> Waiting for main GameObject prefab resource. Frame: {0}", Time.frameCount);
                    ResourceRequest activeGameMainResourceRequest = null;
                    while (activeGameMainResourceRequest == null)
                    {
                        // Find activeGameMainResourceRequest
                        activeGameMainResourceRequest = preloadData.Where(x => x.request != null && x.item.itemType == PreloadItem.ItemType.Resource && x.item.resourcePath == gameModesPrefabs[(int)gameMode] && x.request.isDone).Select(x => (ResourceRequest)x.request).FirstOrDefault();
                        if (activeGameMainResourceRequest == null)
                        {
                            // Try again later.
                            yield return null;
                        }
                    }

                    Debug.LogFormat(">>> Main GameObject prefab resource loaded, instantiating into scene. Frame: {0}", Time.frameCount);
                    analytics.GameEvent("Load: Main Scene Job: Main GameObject Loaded", "Time", Time.realtimeSinceStartup);
                    this.activeMainGameObject = Instantiate((GameObject)activeGameMainResourceRequest.asset);
                    activeMainGameObject.name = String.Format("_{0}", gameMode);
                    Debug.Log(">>> Main GameObject prefab resource instantiated.");
                }
                else
                {
                    Debug.LogErrorFormat("There's no main GameObject prefab resource set up for game mode {0}.", gameMode);
                }

                preloadData = null; // Stop racing against resource releasing since they are now used an prevent unloads

                analytics.GameEvent("Load: Main Scene And Start Game Job: End", "Time", Time.realtimeSinceStartup);
            }
        }


        IEnumerator LoadAuxSceneJob(bool allowSceneActivation = false)
        {
            analytics.GameEvent("Load AUX: Aux Scene Job: Begin", "Time", Time.realtimeSinceStartup);
            Debug.LogFormat("Aux scene loading queued. Scene name: '{0}', allowSceneActivation: {1}, Delay: {2}, Frame: {3},  ...", auxSceneName, allowSceneActivation, auxSceneLoadDelay, Time.frameCount);

            if (auxSceneLoadDelay > 0.0f)
            {
                yield return new WaitForSeconds(auxSceneLoadDelay);
            }

            auxSceneLoadRequest = SceneManager.LoadSceneAsync(auxSceneName, LoadSceneMode.Additive);
            auxSceneLoadRequest.allowSceneActivation = allowSceneActivation;

            if (!allowSceneActivation)
            {
                yield return new WaitUntil(() => activateAuxScene);

                if (auxScenePostLoadDelay > 0.0f)
                {
                    yield return new WaitForSeconds(auxScenePostLoadDelay);
                }

                auxSceneLoadRequest.allowSceneActivation = true;
            }

            yield return auxSceneLoadRequest;
            auxSceneLoadRequest = null;
            analytics.GameEvent("Load AUX: Aux Scene Job: End", "Time", Time.realtimeSinceStartup);
        }
        #endregion

        #region Private: Splash Screen
        private void SetProgress(int stepIdx, float value)
        {
            value = Mathf.Clamp(value, 0.0f, 1.0f);

            float step = (stepIdx >= 0 && stepIdx < progressSteps.Length) ? progressSteps[stepIdx] : 1.0f;

            float previousStepsSum = 0.0f;
            while (--stepIdx >= 0)
            {
                if (stepIdx >= 0 && stepIdx < progressSteps.Length)
                {
                    previousStepsSum += progressSteps[stepIdx];
                }
            }

            splashScreenView.progressOn = true;
            splashScreenView.progressValue = Mathf.Clamp(previousStepsSum + value * step, 0.0f, 1.0f);
        }

        private void SetRandomSplashTip()
        {
            splashScreenView.tipText = null;
            splashScreenView.tipOn = true;
            StartCoroutine(SetRandomSplashTipJob());
        }


        private IEnumerator SetRandomSplashTipJob()
        {
            // Give the localization database time to load before picking a tip.
            if (splashScreenTipDelay > 0.0f)
            {
                yield return new WaitForSeconds(splashScreenTipDelay);
            }

            var tip = SelectRandomTip("LoadingTipFormat", "LoadingTipMessage");

            if (tip != null)
            {
                splashScreenView.tipText = tip;
            }
        }


        private string SelectRandomTip(string formatLocKey, string messageLocKeyPrefix)
        {
            var tipCount = Loc.CountWithPrefix(messageLocKeyPrefix);

            if (tipCount > 0)
            {
                return Loc.Get(formatLocKey, Loc.GetWithPrefix(messageLocKeyPrefix, Random.Range(0, tipCount)));
            }

            return string.Empty;
        }
        #endregion
    }
}
