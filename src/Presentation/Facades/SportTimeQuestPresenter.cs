/*
 * Presents the sport club's time quest: a single quest window, an icon above a tagged agent object
 * in the scene, and a HUD activity getter. Subscribe connects the logic's completion, claim, room
 * and level events, and the window's buttons and timer, to handlers. Most of these lead to
 * UpdateView, which rebuilds the quest info from the logic. Start places the icon and hooks the
 * static sportsman events only while the window is visible. The feature check returns a result
 * whose type chooses between a locked-gym message, a level message and opening the window.
 */
using System;

using Core.EventSystem;
using Data;
using Data.Person;
using Data.Room;
using Logic.Characters;
using Logic.Facades;
using Presentation.Base;
using UnityEngine;
using View.UI;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components.SingleActionIcon;
using View.UI.OverheadUI.Data;

namespace Presentation.Facades {


    /// <summary>
    /// Презентер квеста на время
    /// </summary>
    [Bridge.BindBridgeInterface(typeof(SportTimeQuestLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Time Quest")]
    public class SportTimeQuestPresenter : BasePresentationFacade<SportTimeQuestLogic> {


        #region Fields


        /// <summary>
        /// Tag of the scene object the icon is anchored above.
        /// </summary>
        public static readonly string timeQuestAgentTag = "TimeQuestAgent";

        private static readonly string iconAttachmentObjectName = "icon_attachment";

        /// <summary>
        /// Overhead icon holder; when it is null, Start logs a warning and UpdateOverheadUI does
        /// nothing.
        /// </summary>
        public Holder overheadIcon;

        SportTimeQuestView view { get { return gui.sportTimeQuest; } }


        #endregion



        /// <summary>
        /// Подписаться на события
        /// </summary>
        [Bridge.BindBridgeSubscribe]
        void Subscribe( SportTimeQuestLogic timeQuestLogic ) {

            // Every handler reads logic, so they depend on this assignment having happened.
            logic = timeQuestLogic;

            logic.onQuestCompleted += UpdateView;
            logic.onQuestClaimed += UpdateView;
            logic.onRoomSizeUpdated += OnRoomUpdated;
            logic.onLevelUp += OnLevelUp;

            view.onHelpButtonPressed += HelpResponse;
            view.onClaimButtonPressed += Claim;
            // When the window's timer runs out, the view is rebuilt so it shows the quest's new
            // state.
            view.onTimerFinished += UpdateView;
            view.onSkipWaitingForNewQuest += SkipTimer;
            view.OnShow_Callback += UpdateView;
            view.onShowByCityClick += OnShowByCityClick;
        }
        
        /// <summary>
        /// Перезагружаем доску взаимодействия с клубом. <see cref="CharacterBirthEvent"/>
        /// </summary>
        /// <param name="person">Person.</param>
        /// <param name="restored">If set to <c>true</c> restored.</param>
        /// <param name="arg3">Arg3.</param>
        void CharacterBirthEventOnEvent( Person person, bool restored, CharacterDestination arg3 ) {

            if( person is PersonSportsman && !restored )
                UpdateView();
        }
        /// <summary>
        /// Перезагружаем доску взаимодействия с клубом. <see cref="SportsmanTypeChangedEvent"/>
        /// </summary>
        /// <param name="personSportsman">Person sportsman.</param>
        /// <param name="sportsmanType">Sportsman type.</param>
        void SportsmanTypeChangedEventOnEvent( PersonSportsman personSportsman, SportsmanType sportsmanType ) {

            UpdateView();
        }

        /// <summary>
        /// Создаём иконку над агентом квестов на время и подписываемся на события окна.
        /// </summary>
        void Start() {

            // The icon is built only if the holder, the tagged agent and its icon anchor child all
            // exist.
            if( overheadIcon != null ) {
                
                var boardsObject = GameObject.FindGameObjectWithTag( timeQuestAgentTag );
                if( boardsObject != null ) {
                    
                    var prefabInstance = boardsObject.transform.FindChild( iconAttachmentObjectName );
                    
                    if( prefabInstance != null ) {

                        var instance = prefabInstance.gameObject;
                        overheadIcon.Instantiate();
                        overheadIcon.instance.onClick.AddListener( OnOverheadUIClick );
                        // The icon is pinned to the anchor's world position at Start.
                        overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider( instance.transform.position );
                        overheadIcon.icon.owner = this;

                        // The icon's look is set once here; later updates only toggle its
                        // visibility.
                        var data = new OverheadUIDataBuildings { state = OverheadUIDataBuildings.State.TimeQuestAgent };
                        data.ApplyData( overheadIcon.instance );
                    }
                }
            } else {

                UnityEngine.Debug.LogWarningFormat( "{0}: Missing Overhead UI Icon prefab.", GetType().Name );
            }

            // Static events are hooked on show and unhooked on hide, so they refresh the view only
            // while it is visible.
            view.OnShow_Callback += () => {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
            };

            view.OnHide_Callback += () => {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
            };


            // The HUD receives a getter, so it re-reads availability each time it asks.
            gui.hud.SetTimeQuestsActivityGetter( () => logic.canUseMyFeature.canUse );

            UpdateOverheadUI();
        }

        /// <summary>
        /// Клик по кнопке квеста.
        /// </summary>
        void OnShowByCityClick() {

            var result = logic.canUseMyFeature;

            // Any result type other than the three handled ones throws
            // ArgumentOutOfRangeException.
            switch( result.type ) {

                case CanUseFeatureResult.ResultType.LockedGym:
                    gui.confirmWnd.OnCustom( Loc.Get( "timeQuestLockedHeader" ), Loc.Get( "timeQuestLockedMessage" ) );
                    break;

                case CanUseFeatureResult.ResultType.NeededLevel:
                    // The required level is passed to the localized message as its argument.
                    gui.confirmWnd.OnCustom( Loc.Get( "timeQuestLockedHeader" ), Loc.Get( "timeQuestLockedByLevelMessage", result.level ) );
                    break;

                case CanUseFeatureResult.ResultType.CanUse:
                    view.Show();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Обновить иконку над зданием
        /// </summary>
        /// <param name="roomName">Room name.</param>
        /// <param name="roomData">Room data.</param>
        /// <param name="roomSetupData">Room setup data.</param>
        void OnRoomUpdated( string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData ) {

            if( roomSetupData.roomType == RoomType.SportClub ) {

                UpdateOverheadUI();
            }
        }

        /// <summary>
        /// Обновить иконку над зданием
        /// </summary>
        /// <param name="obj"></param>
        void OnLevelUp( int obj ) {

            UpdateOverheadUI();
        }

        /// <summary>
        /// Попробовать пропустить время запуска нового квеста.
        /// </summary>
        void SkipTimer() {

            try {
                // The view is rebuilt only when skipping succeeds; failures are only logged.
                logic.SkipTimer();
                UpdateView();
            }
            catch( Exception exception ) {

                UnityEngine.Debug.LogError( "Somethong wrong with skipping timer of time quest: " + exception );
            }
        }

        /// <summary>
        /// Обновить информацию о текущем квесте
        /// </summary>
        void UpdateView() {

            // The quest info is rebuilt fresh on every call from the logic's current quest.
            var curQuestInfo = new SportTimeQuestInfoViewData( logic.quest, logic.sportsmanManager );
            view.SetQuestInfo( curQuestInfo );
        }

        /// <summary>
        /// Попробовать отдать квест за награду.
        /// </summary>
        void Claim() {

            try {
                // No refresh happens here; the view updates through the onQuestClaimed
                // subscription.
                logic.Claim();
            }
            catch( Exception exception ) {

                UnityEngine.Debug.LogError( "Somethong wrong with claiming of time quest: " + exception );
            }
        }


        void HelpResponse() {

            // The help button only writes a log line.
            UnityEngine.Debug.Log( GetType().Name + ": Help!" );
        }


        #region Overhead UI

        /// <summary>
        /// Обновить иконку над зданием.
        /// </summary>
        void UpdateOverheadUI() {

            if( overheadIcon != null && overheadIcon.icon != null ) {

                // The icon is visible exactly when the feature check reports it can be used.
                overheadIcon.icon.visible = logic.canUseMyFeature.canUse;
            }
        }

        /// <summary>
        /// Пользователь нажал на иконку над зданием.
        /// </summary>
        void OnOverheadUIClick() {

            OnShowByCityClick();
        }

        #endregion

    }
}
