/*
 * Drives the sport club's lane quest board, which has three parts: a window listing several
 * quests, coloured planks on a tagged board object in the scene, and an icon above the building.
 * Subscribe connects the window's buttons and the logic's update events to handlers. Start finds
 * the board, builds the icon and collects the plank animators. It also hooks the static sportsman
 * events, but only while the window is shown. UpdateQuestView is the central refresh: it
 * recomputes the quest states, progress, reward and bubble text, then repaints the planks and the
 * icon. selectedQuestIndex is the shared state that tab selection, claim, buy and help all act on.
 */
using System;

using System.Linq;
using Core.EventSystem;
using Data;
using Data.Person;
using Data.Room;
using Logic.Characters;
using Logic.Facades;
using Presentation.Base;
using UnityEngine;
using View.Actions;
using View.CustomComponents;
using View.PrefabResources;
using View.UI;
using View.UI.Base;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components.SingleActionIcon;
using View.UI.OverheadUI.Data;
using Object = UnityEngine.Object;

namespace Presentation.Facades {
    /// <summary>
    /// Большая доска у входа в спорт-клуб.
    /// </summary>
    [Bridge.BindBridgeInterface(typeof(SportLaneQuestLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Lane Quest")]
    public class SportLaneQuestPresenter : BasePresentationFacade<SportLaneQuestLogic> {

        #region Fields


        /// <summary>
        /// Tag of the scene board object; Start reads from it the icon anchor child and the
        /// GameObjectsArray of planks.
        /// </summary>
        private const string sportLaneQuestBoardTag = "SportLaneQuestBoard";

        private const string iconAttachmentObjectName = "icon_attachment";

        /// <summary>
        /// Overhead icon holder; when it is null, Start logs a warning and UpdateOverheadUI does
        /// nothing.
        /// </summary>
        public Holder overheadIcon;

        /// <summary>
        /// Index of the selected quest tab, passed to the logic by Claim and BuyComplete; the
        /// selectedQuest getter resets it to 0 when it no longer maps to a quest.
        /// </summary>
        private int selectedQuestIndex = 0;

        /// <summary>
        /// One slot per board object, where slot i paints quest i; a slot stays null if its object
        /// has no LeanTweenTransform, and the whole array stays null if no board or planks were
        /// found.
        /// </summary>
        private LeanTweenTransform[] questPlanksOnBoard = null;
        /// <summary>
        /// Текущий квест.
        /// </summary>
        LaneQuestLogic laneQuest { get { return logic.currentLaneQuest; } }

        SportLaneQuestView view { get { return gui.sportLaneQuest; } }

        SingleSportLaneQuest selectedQuest {

            get {

                // If the index points past the current list, it falls back to quest 0 and stores
                // that index. For example, index 2 with two quests becomes 0, so later Claim and
                // BuyComplete also act on quest 0.
                var questLogic = logic.currentLaneQuest.GetQuest( selectedQuestIndex );
                if( questLogic == null )
                {
                    selectedQuestIndex = 0;
                    questLogic = logic.currentLaneQuest.GetQuest( selectedQuestIndex );
                }
                return questLogic;
            }
        }

        /// <summary>
        /// Перезагружаем доску взаимодействия с клубом. <see cref="CharacterBirthEvent"/>
        /// </summary>
        /// <param name="person">Person.</param>
        /// <param name="restored">If set to <c>true</c> restored.</param>
        /// <param name="arg3">Arg3.</param>
        void CharacterBirthEventOnEvent( Person person, bool restored, CharacterDestination arg3 ) {

            // Only sportsmen with restored false trigger a refresh.
            if( person is PersonSportsman && !restored )
                UpdateQuestView();
        }
        /// <summary>
        /// Перезагружаем доску взаимодействия с клубом. <see cref="SportsmanTypeChangedEvent"/>
        /// </summary>
        /// <param name="personSportsman">Person sportsman.</param>
        /// <param name="sportsmanType">Sportsman type.</param>
        void SportsmanTypeChangedEventOnEvent( PersonSportsman personSportsman, SportsmanType sportsmanType ) {

            UpdateQuestView();
        }

        #endregion



        /// <summary>
        /// Подписываем на нужные события логики квеста.
        /// </summary>
        [Bridge.BindBridgeSubscribe]
        void Subscribe( SportLaneQuestLogic laneQuestLogic ) {

            // Start and every handler read logic, so they depend on this assignment having
            // happened.
            logic = laneQuestLogic;

            view.onQuestSelected += OnQuestSelected;
            view.onHelpButtonPressed += HelpResponse;
            view.onBuyCompleteButtonPressed += BuyComplete;
            view.onClaimButtonPressed += Claim;

            // Refreshes on every show; Start adds a second show handler that hooks the static
            // events.
            view.OnShow_Callback += UpdateQuestView;
            view.onShowByCityClick += OnShowByCityClick;
            view.onSkipCooldown.AddListener( TrySkipCooldown );

            logic.onQuestsUpdated += UpdateQuestView;
            logic.onRoomSizeUpdated += OnRoomUpdated;
        }

        void Start() {

            // Without a tagged board, no icon or planks are built, but the event hooks and refresh
            // calls below still run.
            var boardsObject = GameObject.FindGameObjectWithTag( sportLaneQuestBoardTag );
            if( boardsObject != null ) {

                if( overheadIcon != null ) {

                    // The icon is pinned to this child's world position as it is at Start; later
                    // movement of the child is not followed.
                    var prefabInstance = boardsObject.transform.FindChild( iconAttachmentObjectName );
                    if( prefabInstance != null ) {
                        overheadIcon.Instantiate();
                        overheadIcon.instance.onClick.AddListener( OnOverheadUIClick );
                        overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider( prefabInstance.position );
                        overheadIcon.icon.owner = this;
                        overheadIcon.icon.overheadType = OverheadTypes.LaneQuest;
                    }
                } else {
                    UnityEngine.Debug.LogWarningFormat( "{0}: Missing Overhead UI Icon prefab.", GetType().Name );
                }

                var sportPlanks = boardsObject.GetComponent<GameObjectsArray>();
                // Planks are collected only when the board carries a non-empty GameObjectsArray.
                if( sportPlanks != null && sportPlanks.array.Length > 0 ) {

                    questPlanksOnBoard = new LeanTweenTransform[ sportPlanks.array.Length ];

                    for( var i = 0; i < questPlanksOnBoard.Length; i++ ) {

                        var planksAnimator = sportPlanks.array[ i ].GetComponent<LeanTweenTransform>();
                        if( planksAnimator != null ) {

                            questPlanksOnBoard[ i ] = planksAnimator;
                        }

                    }
                }
            }

            // Static events are hooked on show and unhooked on hide, so sportsman births and type
            // changes refresh the window only while it is visible.
            view.OnShow_Callback += () => {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
            };

            view.OnHide_Callback += () => {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
            };

            // Sets the initial board colours and icon state before any quest event has arrived.
            UpdateOverheadUI();
            UpdateBoardPlanks();

            logic.OnExerciseFinish += () => {
                UpdateBoardPlanks();
                UpdateOverheadUI();
            };

            // The condition the logic checks for auto-finishing the cooldown is whether the lane
            // quest window is visible.
            logic.SetAutoFinishCooldownCondition( () => gui.sportLaneQuest.isVisible );
        }

        /// <summary>
        /// Клик пользователя по кнопке квестов, либо илюстрации.
        /// </summary>
        void OnShowByCityClick() {

            // Clicks are ignored in club edit mode, and during any tutorial except the lane quest
            // tutorial itself.
            if( logic.isClubInEditMode ) return;
            if( logic.isAnyTutorialRunning && !logic.isLaneQuestTutorialRunning ) return;

            if( logic.canUseMyFeature ) {

                view.Show();

            } else {

                // When the feature is locked, a locked message is shown instead of the window.
                gui.confirmWnd.OnCustom( Loc.Get( "laneQuestLockedHeader" ), Loc.Get( "laneQuestLockedMessage" ) );
            }
        }

        /// <summary>
        /// Пробуем завершить кулдаун
        /// </summary>
        void TrySkipCooldown() {

            try {
                // A false result means the skip did not happen, so the need-money dialog opens
                // with the skip cost. Exceptions are logged, not rethrown.
                var isSuccess = logic.SkipCooldown();
                if( !isSuccess )
                    gui.confirmWnd.OnNeedMoney( logic.GetSkipCooldownCost() );
            }
            catch( Exception exception ) {

                UnityEngine.Debug.LogError( "Something wrong with skipping coolodwn of lane quest: " + exception );
            }
        }

        protected override UIBaseView GetView() {

            return view;
        }


        void Claim() {

            // Reads the quest at the raw index directly, without the fallback in selectedQuest.
            var curQuest = logic.currentLaneQuest.GetQuest( selectedQuestIndex );
            var requiredSportsmen = curQuest.GetRequiredSportsmen( logic.sportsmen );
            if( requiredSportsmen.Length > 0 ) {

                // Missing sportsmen are offered for bucks, and Claim itself is passed as the
                // callback so the requirement is checked again afterwards.
                BuySportsmenForBucks( requiredSportsmen, Claim );

            } else {

                try {

                    logic.Claim( selectedQuestIndex );
                }
                catch( NeedMoreStorageException ) {

                    // A full storage shows a warning to the player; any other failure is only
                    // logged.
                    playerProfileInteractionProvider.WarnStorageIsFull();
                }
                catch( Exception exception ) {

                    UnityEngine.Debug.LogError( "Something wrong with claiming of lane quest: " + exception );
                }


            }
        }

        void BuyComplete() {

            try {

                // The view refreshes only if buying succeeds; on an exception it keeps its old
                // state.
                logic.BuyCompleteAndClaim( selectedQuestIndex );
                UpdateQuestView();
            }
            catch( Exception exception ) {

                UnityEngine.Debug.LogError( "Something wrong with buying of lane quest: " + exception );
            }
        }


        /// <summary>
        /// Добавляем рандомного спортсмена  по не выполненным требованиям квеста
        /// </summary>
        void HelpResponse() {
            
            // Uses selectedQuest, so a stale index is reset to 0 before a sportsman is added.
            logic.AddRandomNeededSportsman( selectedQuest, logic.sportsmanManager );
            
            UpdateQuestView();
        }

        /// <summary>
        /// Устанаавливаем номер текущей вкладки
        /// </summary>
        /// <param name="questindex">Questindex.</param>
        void OnQuestSelected( int questindex ) {

            // The window can reject the selection; the index and view change only when it accepts.
            if( view.SetSelectedQuest( questindex ) ) {

                selectedQuestIndex = questindex;
                UpdateQuestView();
            }
        }


        void OnRoomUpdated( string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData ) {

            // Only sport club rooms affect the icon.
            if( roomSetupData.roomType == RoomType.SportClub ) {

                UpdateOverheadUI();
            }
        }


        /// <summary>
        /// Эффект получения награды
        /// </summary>
        public void TakeRewardFX( float seconds )
        {
            var reward = logic.sequenceReward;
            var canvas = view.sequenceRewardCanvas;

            // The reward canvas jumps to full opacity and then fades to zero over the given
            // seconds.
            canvas.alpha = 1;
            LeanTween.alphaCanvas( canvas, 0, seconds );

            UiFxSprite fxSprite = UiFxSprite.Platinum;
            int val = 0;
            // A bucks-only reward flies as bucks with its value; any other reward flies as
            // platinum, taking the platinum amount from its resources.
            if( reward.type == Cost.CostType.BucksOnly )
            {
                fxSprite = UiFxSprite.Bucks;
                val = reward.value;
            }
            else
            {
                val = reward.resources[ Data.PlayerProfile.ResourceType.Platinum ];
            }
            
            gui.fx.AddFx( fxSprite, val, view.sequenceRewardPos, false );

        }

        /// <summary>
        /// Обновление награды за квест
        /// </summary>
        public void UpdateReward()
        {
            var reward = logic.sequenceReward;

            // The reward panel shows only while waiting for new quests and only if a reward
            // exists.
            view.sequenceRewardOn = laneQuest.state == LaneQuestState.WaitForNewQuests && reward != null;

            if( reward != null )
            {
                view.sequenceReward = reward;
                // Each call that finds a reward asks the logic to destroy it in 3 seconds.
                logic.DestroyRewardInSeconds( 3 );
            }
        }


        /// <summary>
        /// Обновить данные квеста
        /// </summary>
        void UpdateQuestView() {

            // Finishing the cooldown first makes the state read below reflect it.
            logic.FinishCooldownStateIfCan();

            var questCollection = laneQuest.GetQuestList();

            // Claimed wins; otherwise a quest is New while it still needs sportsmen and Completed
            // when it needs none. For example, 2 needed gives New, and 0 needed gives Completed.
            var completeInfo = questCollection
                .Select( q => {

                    if( q.claimed ) return LaneQuestNameItem.QuestState.Claimed;

                    var neededSportsmensCount = logic.GetNeededSportsmensCount( q );
                    return neededSportsmensCount > 0 ? LaneQuestNameItem.QuestState.New : LaneQuestNameItem.QuestState.Completed;
                } )
                .ToArray();

            // The progress bar is hidden while waiting for new quests.
            view.progressOn = !( laneQuest.state == LaneQuestState.WaitForNewQuests );
            view.progress = logic.progress;
            UpdateReward();


            UnityEngine.Debug.LogFormat( "--- Update lane quest view ---\n lane quest state: {0}\ncurrent quests count: {1}\nselected quest index: {2}",
                laneQuest.state, questCollection.Count, selectedQuestIndex );

            // This getter may reset selectedQuestIndex to 0 after the log above has printed the
            // old value.
            var questInfo = new SportLaneQuestInfoViewData( selectedQuest, logic.sportsmanManager, laneQuest ) {

                isBuyButtonInteractable = !logic.isTutorialQuest
            };

            // Any other state leaves the quest names and bubble text as they were set before.
            switch( laneQuest.state ) {

                case LaneQuestState.Tutorial:

                    view.SetQuestNames( questCollection.Select( q => Loc.Get( q.questTypeId ) ).ToArray(), selectedQuestIndex );
                    questInfo.bubbleText = Loc.Get( "laneQuestLetsdoit" );
                    break;

                case LaneQuestState.ProgressAccumulation:

                    view.SetQuestNames( questCollection.Select( q => Loc.Get( q.questTypeId ) ).ToArray(), selectedQuestIndex );
                    questInfo.bubbleText = Loc.Get( "laneQuestEventsDuration" );
                    break;

                case LaneQuestState.WaitForNewQuests:

                    view.HideQuestNames();
                    // If the last accumulation failed, a fixed English text replaces the localized
                    // success message.
                    questInfo.bubbleText = !laneQuest.isLastProgressAccumulationFailed ? Loc.Get( "laneQuestSuccesfulyParticipated" ) : "You have failed\nto apply in time";
                    break;
            }

            // Per-quest states and details are applied last, then the planks and icon follow the
            // same data.
            view.SetQuestComplete( completeInfo );
            view.SetQuestInfo( questInfo );
            UpdateBoardPlanks();
            UpdateOverheadUI();
        }
        
        /// <summary>
        /// Обновить внешний вид доски,
        /// цвет кнопок
        /// </summary>
        public void UpdateBoardPlanks() {
            
            // Nothing is painted until there is a current quest and Start has collected planks.
            if( laneQuest == null || questPlanksOnBoard == null )
                return;
            
            var isQuestAvailable = logic.canUseMyFeature;
            var questList = laneQuest.GetQuestList();

            for( var i = 0; i < questPlanksOnBoard.Length; i++ ) {
                
                var planksAnimator = questPlanksOnBoard[ i ];
                if( planksAnimator != null ) {
                    
                    if( isQuestAvailable ) {
                        
                        // Planks beyond the number of quests stay white.
                        var curQuest = i >= questList.Count ? null : questList[ i ];
                        
                        int colorIndex = 0; // 0 - white, 1 - green, 2 - red
                        
                        if( curQuest != null ) {
                            
                            var questInfo = new SportLaneQuestInfoViewData( curQuest, logic.sportsmanManager, laneQuest );
                            
                            var neededSportsmensCount = logic.GetNeededSportsmensCount( curQuest );
                            
                            bool isFound = neededSportsmensCount <= 0;
                            
                            // During ProgressAccumulation or Tutorial, a quest needing no more
                            // sportsmen is green (1) and one still needing them is red (2); other
                            // states give white. For example, in accumulation with 1 needed, the
                            // plank is red.
                            colorIndex = laneQuest.state == LaneQuestState.ProgressAccumulation || laneQuest.state == LaneQuestState.Tutorial
                                ? //если это период подачи заявок
                                isFound ? 1 : 2 //если не найден - красным, если найден - зеленым
                                    : 0;// в противном случае - белым
                            
                            // A completed quest is always white, whatever the state.
                            if( curQuest.completed ) // если квест закончился
                                colorIndex = 0; //белым
                        }
                        
                        planksAnimator.RunTween( colorIndex ); //установим нужный цвет и флаг
                        
                    } else {
                        
                        // While the feature is locked, every plank is white.
                        planksAnimator.RunTween( 0 ); //установим нужный цвет и флаг
                    }
                }
            }
            
            
        }



        /// <summary>
        /// Обновить иконку над зданием.
        /// </summary>
        void UpdateOverheadUI() {

            // Does nothing if Start did not create the icon.
            if( overheadIcon != null && overheadIcon.icon != null ) {

                var isQuestAvailable = logic.canUseMyFeature;
                if( isQuestAvailable ) {
                    
                    // The icon shows the agent look outside the waiting phase and the cooldown
                    // look while waiting for new quests.
                    var data = new OverheadUIDataBuildings {

                        state =  laneQuest.state != LaneQuestState.WaitForNewQuests ? OverheadUIDataBuildings.State.LaneQuestAgent : OverheadUIDataBuildings.State.LaneQuestCooldown 
                    };
                    data.ApplyData( overheadIcon.instance );
                }

                // Data is applied only while the feature is available; otherwise the icon is just
                // hidden.
                overheadIcon.icon.visible = isQuestAvailable;
            }
        }

        /// <summary>
        /// Пользователь нажал на иконку над зданием.
        /// </summary>
        void OnOverheadUIClick() {

            // An icon click goes through the same gating as a city click.
            OnShowByCityClick();
        }
    }
}
