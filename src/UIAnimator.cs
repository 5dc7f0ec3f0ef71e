/*
 * Slides a UI panel between its resting local position and a spot one full panel width or height
 * away, using LeanTween. Start records the resting position, turns HideAutoDetect into a concrete
 * direction from the RectTransform's anchored position, and computes the hidden position once.
 * Show then runs a 0.5 s tween in the requested direction. A small state machine plus the stored
 * tween id lets a show interrupt a hide and the reverse, while a repeated request in the same
 * direction does nothing. An optional CanvasGroup is made non-interactable as soon as hiding
 * begins, and interactable again only when showing finishes.
 */
using UnityEngine;

public class UIAnimator : MonoBehaviour
{
	/// <summary>
	/// Showing and Hiding mark a tween in flight; Show checks this state, not activeSelf, to decide
	/// which requests to ignore.
	/// </summary>
	enum State{ Visible, Showing, Hidden, Hiding }
	public enum UIAnimationType
	{
		HideAutoDetect,
		HideLeft,
		HideRight,
		HideTop,
		HideBottom,
		HideAlpha
	}
	
	public UIAnimationType type = UIAnimationType.HideAutoDetect;
	
	Vector3 initPos;
	Vector3 hiddenPos;
	/// <summary>
	/// Id of the running LeanTween, or 0 when none; kept so a reversing call can cancel it before
	/// starting its own.
	/// </summary>
	int tweenId = 0;
    CanvasGroup canvasGroup = null;
    State state = State.Visible;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Start ()
	{
		initPos = transform.localPosition;
		
		if (type == UIAnimationType.HideAutoDetect)
		{
			RectTransform rt = transform as RectTransform;

		    if (rt != null)
		    {
                // The checks run in this order, so the first match wins: an anchored x of 0 picks
                // HideLeft even when y is also 0, and anything matching none of the four exact
                // values becomes HideAlpha.
                if (rt.anchoredPosition.x == 0)
                    type = UIAnimationType.HideLeft;
                else
                {
                    if (rt.anchoredPosition.x == Screen.width)
                        type = UIAnimationType.HideRight;
                    else
                    {
                        if (rt.anchoredPosition.y == 0)
                            type = UIAnimationType.HideTop;
                        else
                        {
                            if (rt.anchoredPosition.y == Screen.height)
                                type = UIAnimationType.HideBottom;
                            else
                            {
                                type = UIAnimationType.HideAlpha;
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("UIAnimator : rect transform is necessary");
            }
        }
		
		hiddenPos = GetHiddenPos();

        // Start runs only on an active object, so it counts as Visible here; one that starts inactive
        // is shown in place by its first Show(true), before Start.
        state = gameObject.activeSelf ? State.Visible : State.Hidden;
	}

    public void Show(bool show)
    {
        // Inactive while Visible: Start has not run yet (or the object was switched off), so there is
        // no position to tween from; it is only switched on or left off.
        if (state == State.Visible && !gameObject.activeSelf)
        {
            gameObject.SetActive(show);
            return;
        }

        if (show)
        {
            if (state == State.Hidden || state == State.Hiding)
            {
                // Cancelling first keeps the pending hide's completion from later deactivating the
                // object and setting state to Hidden while it is being shown.
                if (tweenId != 0)
                {
                    LeanTween.cancel(tweenId);
                    tweenId = 0;
                }

                gameObject.SetActive(true);
                state = State.Showing;
                tweenId = LeanTween.moveLocal(gameObject, initPos, 0.5f).setEase(LeanTweenType.easeOutQuart).setOnComplete(
                    () =>
                    {
                        tweenId = 0;
                        state = State.Visible;
                        if (canvasGroup != null)
                        {
                            canvasGroup.interactable = true;
                        }

                    }).id;
            }
        }
        else
        {
            if (state == State.Visible || state == State.Showing)
            {
                if (tweenId != 0)
                {
                    LeanTween.cancel(tweenId);
                    tweenId = 0;
                }

                // Input is blocked from the start of hiding, while interactable returns only in
                // the show tween's completion.
                if (canvasGroup != null)
                {
                    canvasGroup.interactable = false;
                }
                state = State.Hiding;
                tweenId = LeanTween.moveLocal(gameObject, hiddenPos, 0.5f).setEase(LeanTweenType.easeInQuart).setOnComplete(
                    () =>
                    {
                        tweenId = 0;
                        state = State.Hidden;
                        gameObject.SetActive(false);
                    }).id;
            }
        }
    }
	
	/// <summary>
	/// Offsets the current local position by one full rect width or height; for example, HideLeft
	/// with width 300 at (100, 0) gives (-200, 0). HideAlpha returns the position unchanged, so its
	/// tweens last 0.5 s without moving.
	/// </summary>
	Vector3 GetHiddenPos()
	{
		Rect r = (transform as RectTransform).rect;
		
		if (type == UIAnimationType.HideLeft)
			return transform.localPosition - new Vector3(r.width, 0, 0);
		else if (type == UIAnimationType.HideRight)
			return transform.localPosition + new Vector3(r.width, 0, 0);
		else if (type == UIAnimationType.HideTop)
			return transform.localPosition + new Vector3(0, r.height, 0);
		else if (type == UIAnimationType.HideBottom)
			return transform.localPosition - new Vector3(0, r.height, 0);
		else
			return transform.localPosition;

	}
}
