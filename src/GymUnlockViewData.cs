/*
 * Builds the data that one GymUnlockView.UpdateView call needs, using one of two constructors. The
 * timer form only stores the TimerFloat. The cost form works out from the player's profile how
 * many fitbucks would cover what the player lacks. showType records which constructor ran and so
 * which fields are filled. The nested resource item class only holds a sprite, a count and a green
 * flag.
 */
using System;
using System.Linq;
using Core;
using Core.Timer;
using Data;
using JetBrains.Annotations;
using Presentation.Providers;
using UnityEngine;

public class GymUnlockViewData
{
	public string title;
	public string messageText;
	public string priceText;
	public bool priceTextActive;
	public bool buttonBucksIconActive;
	public bool unlockTextActive;
	public GymUnlockViewDataType showType;

	public Cost unlockCost;
	public IPlayerProfileInteractionProvider playerProfile;

	public TimerFloat timerViewData;

    public GymUnlockViewData(string title, string message, Cost unlockCost, IPlayerProfileInteractionProvider profile)
	{
		this.title          = title;
		this.messageText    = message;

		this.showType       = GymUnlockViewDataType.Resources;
		this.playerProfile  = profile;
		this.unlockCost     = unlockCost;

		// hasEnough decides the CoinsOnly and BucksOnly prices and the visibility flags for every
		// cost type.
		var hasEnough = profile.CanSpend(unlockCost);
		var price = 0;
		switch (unlockCost.type)
		{
			case Cost.CostType.None:
				break;

			// Only the coin shortfall is converted; for example, a cost of 500 with 300 coins
			// converts 200 coins.
			case Cost.CostType.CoinsOnly:
				if(!hasEnough)
					price += Cost.CoinsToFitBucks(unlockCost.value - profile.coins);
				break;

			// The full bucks value is shown as the price when the player can't spend it.
			case Cost.CostType.BucksOnly:
				if (!hasEnough)
					price += unlockCost.value;
				break;

			// Each resource adds its shortfall, clamped at zero, times its per-unit fitbucks
			// price. Needing 5 with 3 in storage adds 2 units' worth, and resources already
			// covered add nothing.
			case Cost.CostType.ResourcesOnly:
				price += (from resource in unlockCost.resources
				          select new
				          {
					          resource,
					          needMoreCount = Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))
				          }
				         into a where a.needMoreCount != 0
				         select a.needMoreCount*Cost.ResourcePriceInFitbucks(a.resource.Key)).Sum();
				break;

			case Cost.CostType.ResourcesAndCoins:
				price += (from resource in unlockCost.resources
						  select new
						  {
							  resource,
							  needMoreCount = Mathf.Max(0, resource.Value - profile.storage.GetResourcesCount(resource.Key))
						  }
							 into a where a.needMoreCount != 0
							 select a.needMoreCount * Cost.ResourcePriceInFitbucks(a.resource.Key)).Sum();
				// Coins are checked on their own here, not through hasEnough.
				if(profile.coins < unlockCost.value)
					price += Cost.CoinsToFitBucks(unlockCost.value - profile.coins);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		priceText = price.ToString();
		// unlockTextActive is always true in this form; the price and bucks icon appear only when
		// the player can't pay outright.
		priceTextActive = !hasEnough;
		buttonBucksIconActive = !hasEnough;
		unlockTextActive = true;
	}

	/// <summary>
	/// The timer form leaves every cost field and flag at its default.
	/// </summary>
	public GymUnlockViewData(string title, string message, TimerFloat expandTimer)
	{
		this.title = title;
		this.messageText = message;
		this.showType = GymUnlockViewDataType.Timer;
		this.timerViewData = expandTimer;
	}

    public enum GymUnlockViewDataType
    {
        Timer,
        Resources
    }

	public class GymUnlockResourceViewData
	{
		public Sprite sprite;
		public bool isGreen;
		public int value;

		public GymUnlockResourceViewData(Sprite sprite, int value, bool isGreen)
		{
			this.sprite = sprite;
			this.value = value;
			this.isGreen = isGreen;
		}
	}
}
