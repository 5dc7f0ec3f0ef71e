/*
 * Shows the shared tooltip view, either with a given title and description or for a resource
 * looked up by id in resourcesInfo and localized. Awake wires the hint and hide requests of the
 * buy-with-resources and gym-unlock cost views to it.
 */
using System.Linq;
using Data;
using Presentation.Base;
using UnityEngine;
using View.UI;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Tooltip Presenter")]
    public class TooltipPresenter : BasePresentationFacade
    {
        TooltipView view
        {
            get { return gui.tooltip; }
        }

        void Awake()
        {
            SubscribeScrollView(gui.buyWithResources.costView);
            SubscribeScrollView(gui.gymUnlock.costView);
        }

        private void SubscribeScrollView(CostViewSubList costView)
        {
            // A cost view's hint request shows the resource tooltip at the given RectTransform,
            // and its hide request hides the tooltip.
            costView.onShowHintRequest += ShowTooltipForResourceNear;
            costView.onHideTooltipRequest += Hide;
        }

        public void Hide()
        {
            view.Hide();
        }

        public void Show(string title, string desc, RectTransform target)
        {
            view.title = title;
            view.description = desc;
            view.Show(target);
        }

        public void ShowTooltipForResourceNear(Data.PlayerProfile.ResourceType resourceType, RectTransform target)
        {
            var resInfo = DataTables.instance.resourcesInfo.FirstOrDefault(i => i.resourceId == resourceType);
            // An unknown resource type logs an error and leaves the tooltip as it was.
            if (resInfo == null)
            {
                Debug.LogErrorFormat("Tooltip: can't find info for resourece {0}, skip showing.", resourceType);
                return;
            }

            view.title = Loc.Get(resInfo.resourceNameLocId);
            view.description = Loc.Get(resInfo.resourceDescriptiontLocId);
            view.Show(target);
        }
    }
}
