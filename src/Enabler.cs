using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core.Profile;

/// <summary>
/// Wraps a button GameObject and routes clicks through CanEnabled_Callback, so a greyed-out button
/// runs onInactiveClick instead of onClick.
/// </summary>
public class Enabler
{
	private UnityEngine.GameObject go; // reference to this button
	public Button.ButtonClickedEvent _onClick = new Button.ButtonClickedEvent();

	public bool visibleWhenDisabled = false; // default = false

	public CanEnabled_Delegate CanEnabled_Callback;
	public CanEnabled_Delegate CanVisible_Callback = null;
	public System.Action onInactiveClick = null;


	// constructor
	public Enabler(UnityEngine.GameObject go)
	{
		this.go = go;
		UnityEngine.UI.Button.ButtonClickedEvent onClick = GetOnClick();
		if (onClick != null)
		{			
			// The button's own listener only forwards to OnClick_Intermediate; callers subscribe
			// to onClick on this class.
			onClick.AddListener (OnClick_Intermediate);
		}
	}
		
	// turns button on or off
	public bool turnOn
	{
		set
		{
			Enable (value);
		}
	}
		
	// gets the onClick listener of this button
	public Button.ButtonClickedEvent onClick
	{
		get
		{
			return _onClick;
		}
	}

	// stops the functionality of the button when true
	bool forceDisable = false;
	public bool forceOff
	{
		get
		{
			return forceDisable;
		}
		set
		{
			forceDisable = value;

			// Setting forceOff to false re-enables the button through the usual checks.
			Enable (!value);
		}
	}


	// turns the button on or off
	private void Enable (bool value)
	{
		// if it is forceDisabled, just turn the go off
		if (forceOff == true) 
		{
			SetActiveMode (false);
			// Force-disabled buttons are both greyed and hidden, even when visibleWhenDisabled is
			// set.
			go.SetActive (false);
		}
		else
		{// its not forceDisabled, okay then proceed
			bool bCanEnable = true;

			// send the result to external function
			if (CanEnabled_Callback != null)
				bCanEnable = CanEnabled_Callback ();

			if (visibleWhenDisabled == true)
			{
				// In this mode the button stays active but is tinted with its disabled colour.
				SetActiveMode (value == true ? bCanEnable : false);
			}
			else
			{
				go.SetActive (value == true ? bCanEnable : false);
			}

			// When set, the visibility callback overrides the active state chosen above.
			if (CanVisible_Callback != null)
				go.SetActive (CanVisible_Callback ());
		}
	}

	// intermediate function between the button and the callback
	void OnClick_Intermediate ()
	{
		// Checked again at click time, because the state may have changed since the last Enable.
		bool bCanEnable = true;

		if (CanEnabled_Callback != null)
			bCanEnable = CanEnabled_Callback ();

		if (bCanEnable == true)
			_onClick.Invoke ();
		else
		{
			if (onInactiveClick != null)
				onInactiveClick ();
		}
	}

	// gets the click event of the button
	private Button.ButtonClickedEvent GetOnClick ()
	{
		if(go != null)
		{
			Button btn = go.GetComponent<Button> ();
			if (btn != null)
			{
				return btn.onClick;
			}
		}

		return null;
	}

	// set the mode if the button needs to appear visible but disabled 
	private void SetActiveMode (bool value)
	{
		if (go != null) 
		{
			Button btn = go.GetComponent<Button> ();
			if (btn != null)
			{
				ColorBlock cb = btn.colors;
				// Every child Image is tinted too, not only the button's target graphic.
				Image[] images = btn.transform.GetComponentsInChildren<Image>();

				// do some adjustment to the brightness of the images of the button depending on the state
				cb.normalColor = value == false ? btn.colors.disabledColor : Color.white;

				btn.colors = cb;

				// do some adjustment to the images separately
				foreach (Image image in images)
					image.color = cb.normalColor;
			}
		}
	}
}
