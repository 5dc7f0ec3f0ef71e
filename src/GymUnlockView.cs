/*
 * Drives a gym unlock panel in one of two modes chosen by UpdateView. In countdown mode, Update
 * polls the stored TimerFloat each frame and shows a skip price from DynamicPrice. In cost mode,
 * the panel shows fixed price flags from GymUnlockViewData and stops polling. The cost sublist is
 * fed through its mediator in both modes, and its timer-finished event calls setDirty. The unlock
 * button's Animator flag forceShow is set when the panel is shown and cleared on press, and the
 * press then fires the animateShowing trigger.
 */
using System;

using Core;
using Core.Timer;

using Presentation.Providers;

using UnityEngine;
using UnityEngine.Events;

using View.UI;
using View.UI.Base;


public class GymUnlockView : UIBaseView
{
	public Action onUnlockPressed;
	/// <summary>
	/// Starts as an empty lambda so the costView listener registered in Awake can call it without a
	/// null check.
	/// </summary>
	public Action setDirty = () => {};

	private CostViewSubList _costView;
	public CostViewSubList costView
	{
		get { return this._costView; }
		private set { this._costView = value; }
	}

	/// <summary>
	/// Non-null only in Timer mode; Update uses it as the signal to keep refreshing the skip price.
	/// </summary>
	private TimerFloat unlockTimer;

	private void Awake()
	{
		this.BindCloseButton();
		this.genericView.SetButtonCallback("unlockButton", () =>
		{
			if (this.onUnlockPressed != null) this.onUnlockPressed();
		    // On press the handler runs first, then forceShow is cleared and the showing trigger
		    // is fired.
		    this.SetForceShowSkipAnimationState(false);
		    this.ActivateDelayedSkipShowing();
		});

	    this.OnShowHandler.AddListener(() => { this.SetForceShowSkipAnimationState(true); });

		this.costView = genericView.GetComponent<CostViewSubList>("costViewSubList");
		costView.onTimerFinished.AddListener(() => setDirty());
	}

	public void UpdateView(GymUnlockViewData viewData)
	{
		switch (viewData.showType)
		{
			case GymUnlockViewData.GymUnlockViewDataType.Timer:
				this.genericView.SetText("titleText", viewData.title);
				this.genericView.SetText("descriptionText", viewData.messageText);
				this.genericView.SetActive("priceText", true);
				this.genericView.SetActive("buttonBucksIcon", true);
				this.genericView.SetActive("unlockText", false);
				this.genericView.SetActive("buttonCoinIcon", false);
				this.genericView.SetActive("skipLabel", true);
				costView.mediator.SetView(viewData.timerViewData);
				this.unlockTimer = viewData.timerViewData;
				// Applied at once so the flags set just above are corrected for the current skip
				// cost before the next frame.
				this.UpdateTimerView();

				break;
			case GymUnlockViewData.GymUnlockViewDataType.Resources:
				// Clearing the timer stops Update from overwriting the resource price display with
				// a skip price.
				this.unlockTimer = null;
				this.genericView.SetText("titleText", viewData.title);
				this.genericView.SetText("descriptionText", viewData.messageText);
				this.genericView.SetText("priceText", viewData.priceText);
				this.genericView.SetActive("priceText", viewData.priceTextActive);
				this.genericView.SetActive("buttonBucksIcon", viewData.buttonBucksIconActive);
				this.genericView.SetActive("unlockText", viewData.unlockTextActive);
				this.genericView.SetActive("buttonCoinIcon", false);
				this.genericView.SetActive("skipLabel", false);
				costView.mediator.SetView(viewData.unlockCost, viewData.playerProfile);

				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void Update()
	{
	    if (this.unlockTimer == null) return;

	    this.UpdateTimerView();

	    // Once seconds reach zero, the refresh above has already shown the unlock text, so polling
	    // stops.
	    if (this.unlockTimer.secondsToFinish > 0) return;

	    this.unlockTimer = null;

	}
	private void UpdateTimerView()
	{
		// Seconds are truncated to int, so 12.7 s is priced as 12 s. A price of zero or less
		// switches the button from skip to unlock.
		var price = DynamicPrice.GetSkipCost((int)this.unlockTimer.secondsToFinish);

		this.genericView.SetActive("skipLabel", price > 0);
		this.genericView.SetActive("buttonBucksIcon", price > 0);
		this.genericView.SetActive("priceText", price > 0);
		this.genericView.SetActive("unlockText", price <= 0);

		this.genericView.SetText("priceText", price.ToString());
	}

    public void ActivateDelayedSkipShowing()
    {
        var animator = genericView.GetComponent<Animator>("unlockButton");
        // Parameters are left alone while the Animator is not initialized, so the call does
        // nothing then.
        if (!animator.isInitialized) return;
        animator.SetTrigger("animateShowing");
    }

    public void SetForceShowSkipAnimationState(bool isShown)
    {
        var animator = genericView.GetComponent<Animator>("unlockButton");
        if (!animator.isInitialized) return;
        animator.SetBool("forceShow", isShown);
    }
}
