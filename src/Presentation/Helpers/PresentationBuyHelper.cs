/*
 * Opens the buy-with-resources window for a cost and computes the extra Fitbucks price it shows.
 * Coins missing from a ResourcesAndCoins cost are converted to Fitbucks, and each resource short
 * in storage is priced per missing unit. The sum sets priceTotal and whether the extra price is
 * shown, and the buy button runs the given callback.
 */
using System.Linq;
using Data;
using Logic.Player;
using Presentation.Providers;
using View.UI;
using System;

namespace Presentation.Helpers
{
    public static class PresentationBuyHelper
    {
        public static BuyWithResourcesView BuyWithResources(GUIRoot gui,
            IPlayerProfileInteractionProvider playerProfile, Cost cost, Action buyCallback)
        {
            // Any other cost type logs an error and returns null before anything is shown.
            if (cost.type != Cost.CostType.ResourcesAndCoins && cost.type != Cost.CostType.ResourcesOnly)
            {
                UnityEngine.Debug.LogError("BuyWithResources wrong cost type");
                return null;
            }

            var anyResourcesInCost = cost.value > 0;
            LogicStorage storage = playerProfile.storage;
            BuyWithResourcesView view = gui.buyWithResources;

            view.costView.mediator.SetView(cost, playerProfile);

            // When storage cannot be upgraded, the window is not shown and null is returned,
            // although the cost view has already been set.
            if (!storage.canUpgrade)
            {
                UnityEngine.Debug.LogError("PresentationStorage : upgrade not available");
                return null;
            }

            view.Show();
            view.genericView.SetButtonCallback("btnBuy", buyCallback);

            // calculate how many coins is missing
            int missingCoins = 0;
            // ResourcesOnly costs never count coins as missing.
            if (cost.type == Cost.CostType.ResourcesAndCoins)
            {
                if (cost.value > playerProfile.coins)
                {
                    // Example: a cost value of 500 with 320 coins gives 180 missing coins.
                    missingCoins = cost.value - playerProfile.coins;
                }
            }
            int totalFitbucks = 0;
            // convert missing coins to necessary Fitbucks
            if (anyResourcesInCost && missingCoins > 0)
            {
                // Missing coins are converted only when cost.value is positive.
                int fitbucks = Cost.CoinsToFitBucks(missingCoins);
                totalFitbucks += fitbucks;
            }
            
            // calculate fitbucks to buy lack resources
            totalFitbucks += cost.resources.Select(res => new {res, resInStorage = storage.GetResourcesCount(res.Key)})
                .Select(a => new { a, resNeeded = a.res.Value })
                .Where(a => a.resNeeded > a.a.resInStorage)
                .Select(a => new { a, priceOn = true })
                .Where(a => a.priceOn)
                .Select(a => Cost.ResourcePriceInFitbucks(a.a.a.res.Key) * (a.a.resNeeded - a.a.a.resInStorage))
                .Sum();

            // show Fitbucks price
            view.priceTotal = totalFitbucks;
            // The total is the converted coins plus resource shortfalls. For example, needing 5 of
            // a resource with 2 stored adds 3 times its Fitbucks price, while covered resources
            // add nothing.
            view.extraPriceOn = totalFitbucks > 0;

            return view;
        }
    }
}
