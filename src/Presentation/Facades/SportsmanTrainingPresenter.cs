/*
 * Runs the sport-equipment training window. Selecting idle sport equipment stores it and shows the
 * exercises the logic lists for that equipment type. While the window is visible, sportsman type
 * changes and newly born, non-restored sportsmen refresh it. Choosing an exercise trains when
 * resources suffice. Otherwise it offers to buy sportsmen when none are available, or, when the
 * needed resource is at zero, opens a dialog to pay with bucks or detour to the ultimate shop and
 * return. Hiding the window deselects the equipment unless a shop detour set
 * skipDeselectOnViewHide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core;
using Core.Analytics;
using Data;
using Data.Estate;
using Data.Estate.Info;
using Data.Person;
using Data.Room;
using InspectorHelpers;
using Logic.Characters;
using Logic.Facades;
using Logic.Player;
using Logic.Rooms;
using Presentation.Base;
using Presentation.Helpers;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using View.Actors;
using View.UI;
using View.UI.Base;
using View.UI.OverheadUI;
using View.UI.OverheadUI.Components;
using View.UI.OverheadUI.Data;

namespace Presentation.Facades
{
    [BindBridgeInterface(typeof(SportsmanTrainingLogic))]
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsman Training")]
    public class SportsmanTrainingPresenter : BasePresentationFacade<SportsmanTrainingLogic>
    {
        private SportsmanTrainingView view
        {
            get { return gui.sportsmanTrainingView; }
        }

        /// <summary>
        /// Assigned only by OnEquipmentSelected. It is not cleared on hide, so the return handlers
        /// and GoBackToMyView reuse it.
        /// </summary>
        private IEquipmentInfo selectedEquipment;

        /// <summary>
        /// Exercise list that the view's exercise indexes refer to. It keeps the previous list when
        /// UpdateView runs with no equipment selected.
        /// </summary>
        private List<SportExercise> currentExercises;

        /// <summary>
        /// Set when opening the shop so hiding this window leaves the equipment selected for the
        /// return; it is reset on every show.
        /// </summary>
        bool skipDeselectOnViewHide = false;
        
        [BindBridgeSubscribe]
        void Subscribe(SportsmanTrainingLogic sportsmanTrainingLogic)
        {
            this.logic = sportsmanTrainingLogic;
        }
        
        void Awake()
        {
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
            // The two static event handlers live only while the window is shown: they are added on
            // show and removed on hide.
            view.OnHide_Callback += () =>
            {
                OnViewHided();
                global::Core.EventSystem.StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
                global::Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -= CharacterBirthEventOnEvent;
            };
            view.onExerciseSelected += OnExerciseSelected;
            view.OnShow_Callback += () =>
            {
                global::Core.EventSystem.StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
                global::Core.EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event += CharacterBirthEventOnEvent;
                
                UpdateView();
                skipDeselectOnViewHide = false;
            };
        }

        private void CharacterBirthEventOnEvent(Person person, bool restored, CharacterDestination arg3)
        {
            if (person is PersonSportsman && !restored)
                UpdateView();
        }

        private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
        {
            UpdateView();
        }

        void OnExerciseSelected(int exerciseindex)
        {
            var exercise = currentExercises[exerciseindex];
            
            if (logic.HasResourcesForExercise(exercise))
            {
                UpdateView();
                // The selected character, if any, is passed as the client; the value is null when
                // the provider is missing.
                int? clientId = characterInteractionProvider?.selectedCharacterId;
                if (logic.Train(exercise, selectedEquipment.staticEquipmentId, clientId))
                    view.Hide();
            }
            else
            {
                // Counts sportsmen of the exercise's trainFrom type that are in the Entering, Idle
                // or ExerciseComplete states.
                var availableSportsmenCount = logic.sportsmanManager.GetSportsmanCount(exercise.trainFrom,
                    null,
                    PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete);
                    
                //if player doesn't have resource for training, but has necessary level sportsmen
                if (availableSportsmenCount == 0)
                {
                    // After the purchase, the same exercise index is retried through
                    // DelayedInvoke, re-entering this method.
                    BuySportsmenForBucks(exercise.trainFrom, () => { logic.DelayedInvoke(()=>OnExerciseSelected(exerciseindex)); });
                }
                //if player has trained sportsman but not enough resources to train
                else
                {
                    int resourceCount = logic.storage.GetResourcesCount(exercise.needResource);
                    // Only a zero stock gets the purchase dialog; with some stock but not enough,
                    // the method returns without showing anything.
                    if (resourceCount != 0) return;
                    
                    var confirmWithBucksView = gui.confirmWithBucks;
                    var cost = new Cost()
                    {
                        type = Cost.CostType.ResourcesOnly
                    };  
                    // The dialog prices exactly one unit of the needed resource in extra bucks.
                    cost.AddResource(exercise.needResource, 1);

                    confirmWithBucksView.OnNeedResources2(cost, logic.storage.GetExtraBucksPrice(cost, null).value);
                    // The shop detour keeps the equipment selected and re-shows this window once
                    // the ultimate shop hides.
                    confirmWithBucksView.OnOpenShop = () =>
                    {
                        skipDeselectOnViewHide = true;
                        gui.shopUltimate.Show();
                        gui.shopUltimate.ShowItems();
                        var shopUltimatePresenter = GetComponent<PresentationUltimateShop>();
                        shopUltimatePresenter.ShowSportResources();
                        shopUltimatePresenter.ScrollToSportResource(exercise.needResource);
                        gui.shopUltimate.OnHideHandler.AddListener(ReturnToTrainingAfterShopUltimateHide);
                    };

                    confirmWithBucksView.OnConfirm = () =>
                    {
                        // A failed payment stops here. On success, one unit is added and the
                        // selection runs again from the top with the same index.
                        if (!logic.playerProfile.SpendMoney(cost, new Analytics.MoneyInfo("SportClub", "Training")))
                            return;
                        logic.playerProfile.AddResource(exercise.needResource, 1, new Analytics.MoneyInfo("SportClub", exercise.needResource.ToString()));
                        
                        OnExerciseSelected(exerciseindex);
                    };
                }
            }
        }
        
        /// <summary>
        /// Same return path as ReturnToTrainingAfterShopUltimateHide, but for the sportsmen agency
        /// window.
        /// </summary>
        void ReturnToTrainingAfterAgencyHide()
        {
            gui.sportsmenAgency.OnHideHandler.RemoveListener(ReturnToTrainingAfterAgencyHide);
            
            logic.DelayedInvoke(
                () =>
                {
                    if (gui.windows.GetCurrentType() != WindowTypes.None)
                        return;

                    logic.SelectEquip(selectedEquipment.id);
                    view.Show();
                }
            );
        }

        /// <summary>
        /// Reselects the stored equipment before the base class restores the view.
        /// </summary>
        protected override void GoBackToMyView()
        {
            logic.SelectEquip(selectedEquipment.id);
            base.GoBackToMyView();
        }

        protected override UIBaseView GetView()
        {
            return view;
        }
        
        /// <summary>
        /// Removes itself so it runs once per detour. On a delayed call, it reselects the equipment
        /// and shows this window only if no other window is open.
        /// </summary>
        void ReturnToTrainingAfterShopUltimateHide()
        {
            gui.shopUltimate.OnHideHandler.RemoveListener(ReturnToTrainingAfterShopUltimateHide);
            
            logic.DelayedInvoke(
                () =>
                {
                    if (gui.windows.GetCurrentType() != WindowTypes.None)
                        return;

                    logic.SelectEquip(selectedEquipment.id);
                    view.Show();
                }
            );
        }
        
        private void OnViewHided()
        {
            if (selectedEquipment != null && !skipDeselectOnViewHide)
            {
                equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment.id);
            }
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo)
        {
            // Non-sport or busy equipment is ignored, and the previous selection is kept.
            if (equipmentInfo.estateType.itemType != EstateType.Subtype.Sport) return;
            if (equipmentInfo.state != EquipmentState.Idle) return;
            
            selectedEquipment = equipmentInfo;

            UpdateView();
            view.Show();
        }

        private void OnEquipmentDeselected(int id)
        {
            // A deselect while the window is not active does nothing.
            if (!view.isActiveAndEnabled) return;

            view.Hide();
        }

        private void UpdateView()
        {
            // Without equipment, the cached list is reused; with no list at all, the view is left
            // unchanged.
            if(selectedEquipment != null)
                currentExercises = logic.GetExercisesForEquip(selectedEquipment.estateType.id);
            
            if (currentExercises == null) return;

            // The header falls back to "Unnamed" when the equipment type is missing from the
            // sportEquipment table.
            var equipEstateType = selectedEquipment == null
                ? null
                : DataTables.instance.sportEquipment.FirstOrDefault(e => e.id == selectedEquipment.estateType.id);

            SportTrainingViewData dataView = new SportTrainingViewData(currentExercises, logic.storage,
                logic.sportsmanManager, logic.sportAgencyLogic)
            {
                headerText = equipEstateType != null ? Loc.Get(equipEstateType.sportEquipRoomLocId) : "Unnamed"
            };

            view.FillExercisesFields(dataView);
        }
    }
}
