/*
 * Gives Unity presentation facades shared access to the scene's GUIRoot, to interaction-provider
 * components on the same GameObject and to a camera move. The GUI root and every provider are
 * looked up on first access and kept in fields, so later reads skip the search. The generic facade
 * adds flows that pay in bucks: it fills the shared confirm-with-bucks window, wires its
 * open-shop, confirm and cancel callbacks, and routes back to the subclass's view once a shop
 * window hides. Nested presenters get the same GUI access plus a reference to their owning facade.
 */
using UnityEngine;
using Data;
using Data.Person;
using Logic.Facades;
using View.UI;
using Presentation.Providers;
using Presentation.Base;
using Core.Analytics;
using View.UI.Base;
using APIExtensions;

namespace Presentation.Base
{
    /// <summary>
    /// Holds the lazily found GUIRoot. It is kept as a non-readonly field in its owners, so the
    /// reference cached by GetGUI persists between calls instead of landing in a temporary copy.
    /// </summary>
    public struct BasePresentationCommon
    {
        GUIRoot _gui;
        public GUIRoot gui
        {
            get
            {
                return GetGUI();
            }
        }

        GUIRoot GetGUI()
        {
            if(_gui != null)
                return _gui;
            // The first call, or any call while the cache is still null, resolves the GUIRoot
            // through the FindComponent extension on the name string and stores it.
            _gui = "_GUIRoot".FindComponent<GUIRoot>();
            return _gui;
        }

        /// <summary>
        /// Passes only position.x and position.z to the camera controller, so the height is
        /// ignored. With no main camera or no CameraController on it, nothing moves and onComplete
        /// is never called.
        /// </summary>
        public void TransitionCameraTo(Vector3 position, System.Action<bool> onComplete)
        {
            var cam = Camera.main;
            if(cam != null)
            {
                var cc = cam.GetComponent<View.CameraHelpers.CameraController>();
                if(cc != null)
                {
                    cc.AutoMoveTo(position.x, position.z, onComplete);
                }
            }
        }
    }

    public class BasePresentationFacade : MonoBehaviour
    {
        /// <summary>
        /// The facade's own copy of the shared helper. Each facade and nested presenter caches its
        /// own GUIRoot.
        /// </summary>
        BasePresentationCommon basePresentationCommon;
        protected GUIRoot gui
        {
            get
            {
                return basePresentationCommon.gui;
            }
        }

        IClubInteractionProvider _clubInteractionProvider;
        ICharacterInteractionProvider _characterInteractionProvider;
        IEquipmentInteractionProvider _equipmentInteractionProvider;
        IQuestsInteractionProvider _questsInteractionProvider;
        IShopInteractionProvider _shopInteractionProvider;
        IPlayerProfileInteractionProvider _playerProfileInteractionProvider;
        IAssistantsInteractionProvider assistantsInteractionProviderInstance;

        public IClubInteractionProvider clubInteractionProvider
        {
            get
            {
                return GetClubInteractionProvider();
            }
        }

        public ICharacterInteractionProvider characterInteractionProvider
        {
            get
            {
                return GetCharacterInteractionProvider();
            }
        }

        public IEquipmentInteractionProvider equipmentInteractionProvider
        {
            get
            {
                return GetEquipmentInteractionProvider();
            }
        }

        public IQuestsInteractionProvider questsInteractionProvider
        {
            get
            {
                return GetQuestsInteractionProvider();
            }
        }

        public IShopInteractionProvider shopInteractionProvider
        {
            get
            {
                return GetShopInteractionProvider();
            }
        }

        public IPlayerProfileInteractionProvider playerProfileInteractionProvider
        {
            get
            {
                return GetPlayerProfileInteractionProvider();
            }
        }

        public void TransitionCameraTo(Vector3 pos, System.Action<bool> onComplete = null)
        {
            basePresentationCommon.TransitionCameraTo(pos, onComplete);
        }

        /// <summary>
        /// Each provider getter has the same pattern: return the cached component, otherwise ask
        /// this GameObject for one that implements the interface. While none is found the field
        /// stays null, so the search repeats on every access.
        /// </summary>
        ICharacterInteractionProvider GetCharacterInteractionProvider()
        {
            if(_characterInteractionProvider != null)
                return _characterInteractionProvider;
            _characterInteractionProvider = this.gameObject.GetComponent<ICharacterInteractionProvider>();
            return _characterInteractionProvider;
        }

        IEquipmentInteractionProvider GetEquipmentInteractionProvider()
        {
            if(_equipmentInteractionProvider != null)
                return _equipmentInteractionProvider;
            _equipmentInteractionProvider = this.gameObject.GetComponent<IEquipmentInteractionProvider>();
            return _equipmentInteractionProvider;
        }

        IClubInteractionProvider GetClubInteractionProvider()
        {
            if(_clubInteractionProvider != null)
                return _clubInteractionProvider;
            _clubInteractionProvider = this.gameObject.GetComponent<IClubInteractionProvider>();
            return _clubInteractionProvider;
        }

        IQuestsInteractionProvider GetQuestsInteractionProvider()
        {
            if(_questsInteractionProvider != null)
                return _questsInteractionProvider;
            _questsInteractionProvider = this.gameObject.GetComponent<IQuestsInteractionProvider>();
            return _questsInteractionProvider;
        }

        IShopInteractionProvider GetShopInteractionProvider()
        {
            if(_shopInteractionProvider != null)
                return _shopInteractionProvider;
            _shopInteractionProvider = this.gameObject.GetComponent<IShopInteractionProvider>();
            return _shopInteractionProvider;
        }

        IPlayerProfileInteractionProvider GetPlayerProfileInteractionProvider()
        {
            if(_playerProfileInteractionProvider != null)
                return _playerProfileInteractionProvider;
            _playerProfileInteractionProvider = this.gameObject.GetComponent<IPlayerProfileInteractionProvider>();
            return _playerProfileInteractionProvider;
        }

        public IAssistantsInteractionProvider assistantsInteractionProvider
        {
            get
            {
                if(assistantsInteractionProviderInstance != null)
                    return assistantsInteractionProviderInstance;

                assistantsInteractionProviderInstance = this.gameObject.GetComponent<IAssistantsInteractionProvider>();
                return assistantsInteractionProviderInstance;
            }
        }
    }

    /// <summary>
    /// TLogic is the bound logic object. The purchase flows and GoBackToMyView need it to be a
    /// BaseLogicFacade and only log an error when the cast fails.
    /// </summary>
    public class BasePresentationFacade<TLogic> : BasePresentationFacade where TLogic : class
    {
        protected TLogic logic;

        /// <summary>
        /// Wraps one sportsman of the given type as a single-unit list with count 1 and forwards it
        /// to the list overload.
        /// </summary>
        public void BuySportsmenForBucks(SportsmanType type, System.Action onSuccess, System.Action onCancel = null)
        {
            var couple = new SportsmanCostUnit[1];
            couple[0].sportsmanType = type;
            couple[0].count = 1;

            BuySportsmenForBucks(couple, onSuccess, onCancel);
        }

        /// <summary>
        /// Fills the confirm window with the needed sportsmen and their total cost. Nothing is
        /// bought here; purchase happens only when the player presses confirm.
        /// </summary>
        public void BuySportsmenForBucks(SportsmanCostUnit[] list, System.Action onSuccess, System.Action onCancel = null)
        {
            var confirmWithBucks = gui.confirmWithBucks;
            var logicFacade = logic as BaseLogicFacade;
            if (logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            confirmWithBucks.OnNeedSportsmen(list, LogicSportsmen.GetSportsmanCost(list).value);
            // Opening the shop leads to the sportsmen agency buy tab when the agency can be used
            // and arranges a return to this facade's view when that tab hides. Otherwise a message
            // shows the level that unlocks the agency.
            confirmWithBucks.OnOpenShop = () => 
                {
                    var sportsmenAgencyStatus = logicFacade.sportsmen.agencyAvailable;
                    if(sportsmenAgencyStatus.canUse)
                    {
                        gui.sportsmenAgency.ShowBuyTab();
                        gui.sportsmenAgency.OnHideHandler.AddListener(this.GoBackToMyView);
                    }
                    else
                    {
                        gui.confirmWnd.OnCustom(Loc.Get("sportAgencyUnlockHeader"), Loc.Get("sportAgencyUnlockLVL", sportsmenAgencyStatus.level), null, false, null);
                    }
                };
            // Price is recomputed from the list at confirm time. Only when SpendMoney succeeds is
            // each unit's count created. For example, units {A, 2} and {B, 1} create three
            // sportsmen, all female. On failure no callback runs and the window is not left.
            confirmWithBucks.OnConfirm = () =>
                {
                    var cost = LogicSportsmen.GetSportsmanCost(list);
                    if(logicFacade.playerProfile.SpendMoney(cost, new Analytics.MoneyInfo("Sportsmen", "claim lane quest")))
                    {
                        for(int i = 0; i < list.Length; i++)
                        {
                            var spUnit = list[i];
                            for(int k = 0; k < spUnit.count; k++)
                                logicFacade.sportsmen.CreateSportsman(spUnit.sportsmanType, PersonAppearance.Gender.Female, new Analytics.MoneyInfo("SportClub", "BuyWithBucks"));
                        }

                        onSuccess.Invoke();
                        this.GoBackToMyView();
                    }
                };
            confirmWithBucks.OnCancel = onCancel;
        }

        /// <summary>
        /// Offers to cover a coin shortfall with bucks. The coin amount in cost.value is converted
        /// into a bucks-only price through Cost.CoinsToFitBucks, and that bucks price is what gets
        /// charged.
        /// </summary>
        public void BuyCoinsForBucks(Cost cost, Analytics.MoneyInfo info, System.Action onSuccess, System.Action onCancel = null)
        {
            var confirmWithBucks = gui.confirmWithBucks;

            var logicFacade = logic as BaseLogicFacade;
            if(logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var bucksPrice = new Cost();
            bucksPrice.type = Cost.CostType.BucksOnly;
            bucksPrice.value = Cost.CoinsToFitBucks(cost.value);

            confirmWithBucks.OnNeedResources2(cost, bucksPrice.value);
            // Going to the shop opens the bank coins tab and counts as a cancel for the caller,
            // since onCancel runs if given. The facade's view comes back when the shop hides.
            confirmWithBucks.OnOpenShop = () => 
                {
                    gui.shopUltimate.Show();
                    gui.shopUltimate.ShowBankCoins();

                    if(onCancel != null)
                        onCancel();

                    gui.shopUltimate.OnHideHandler.AddListener(this.GoBackToMyView);
                };
            // Spends the bucks price first and credits the original coin amount only after that
            // succeeds, tagging it with the caller's item type. A failed spend reports onCancel
            // instead.
            confirmWithBucks.OnConfirm = () => 
            {
                if(logicFacade.playerProfile.SpendMoney(bucksPrice, info))
                {
                    logicFacade.playerProfile.AddCoins(cost.value, new Analytics.MoneyInfo(info.itemType, "BuyWithBucks"));
                    onSuccess();
                }
                else
                {
                    if(onCancel != null)
                        onCancel();                    
                }
            };
            confirmWithBucks.OnCancel = onCancel;
        }

        /// <summary>
        /// Shows the subclass's view again after a shop or agency window closes. Both hide
        /// listeners are removed so the handler does not pile up across purchases.
        /// </summary>
        protected virtual void GoBackToMyView()
        {
            var logicFacade = logic as BaseLogicFacade;
            if(logicFacade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }

            var myView = GetView();
            if(myView != null)
            {
                gui.shopUltimate.OnHideHandler.RemoveListener(this.GoBackToMyView);
                gui.sportsmenAgency.OnHideHandler.RemoveListener(this.GoBackToMyView);
                // The show is deferred through the logic facade and skipped if another window is
                // current by then. This stops the view from opening on top of a window opened in
                // the meantime.
                logicFacade.DelayedInvoke(delegate
                    {
                        if(gui.windows.GetCurrentType() != WindowTypes.None)
                            return;
                        myView.Show();
                    });
            }
            else
            {
                Debug.LogError("Can't execute GoBackToMyView(), View() == null, this = " + this.GetType());
            }
        }

        /// <summary>
        /// Subclasses override this to name their view. The default null makes GoBackToMyView log
        /// an error instead of showing anything.
        /// </summary>
        protected virtual UIBaseView GetView()
        {
            return null;
        }
    }

    /// <summary>
    /// Base for presenters that are not components. They reach the GUI the same way as facades and
    /// keep a reference to the facade that owns them.
    /// </summary>
    public class BasePresentationNested
    {
        BasePresentationCommon basePresentationCommon;
        public GUIRoot gui
        {
            get
            {
                return basePresentationCommon.gui;
            }
        }

        BasePresentationFacade _parent;
        public BasePresentationFacade parent
        {
            get
            {
                return _parent;
            }
            // Only subclasses may set the parent. The generic constructor does this once.
            protected set
            {
                _parent = value;
            }
        }
    }

    public class BasePresentationNested<TLogicNested> : BasePresentationNested where TLogicNested : Logic.BaseLogicNested
        {
            protected TLogicNested logic;

            /// <summary>
            /// Stores the nested logic and the owning facade. Both are required by subclasses that
            /// call into logic or parent.
            /// </summary>
            public BasePresentationNested(TLogicNested logic, BasePresentationFacade parentFacade)
            {
                this.logic = logic;
                this.parent = parentFacade;
            }
        }
}
