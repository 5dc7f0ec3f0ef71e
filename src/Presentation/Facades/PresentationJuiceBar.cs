/*
 * Shows the juice bar's locked view when the player taps it in the city. It does so only when the
 * logic reports the gym as locked and the club is neither in edit mode nor running a tutorial.
 */
using Bridge;
using Logic.Facades;
using Presentation.Base;
using UnityEngine;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Juice Bar")]
    [BindBridgeInterface(typeof (LogicJuiceBar))]
    public class PresentationJuiceBar : BasePresentationFacade<LogicJuiceBar>
    {
        [BindBridgeSubscribe]
        void Subscribe(LogicJuiceBar logicJuiceBar)
        {
            logic = logicJuiceBar;
        }

        private void Start()
        {
            gui.juiceBarLockedView.onShowByCityClick += OnShowByCityClick;
        }

        void OnShowByCityClick()
        {
            // Edit mode and running tutorials suppress the tap entirely, before
            // logic.canUseMyFeature is even read.
            if (logic.isClubInEditMode) return;
            if (logic.isAnyTutorialRunning) return;

            var result = logic.canUseMyFeature;
            switch (result.type)
            {
                case CanUseFeatureResult.ResultType.LockedGym:
                    gui.juiceBarLockedView.Show();
                    break;
                case CanUseFeatureResult.ResultType.NeededLevel:
                    break;
                case CanUseFeatureResult.ResultType.CanUse:
                    break;
                // Only LockedGym opens a view; NeededLevel and CanUse are accepted without doing
                // anything, and any other result type throws.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void UpdateView()
        {
        }
    }
}
