// Stand-in for LeanTweenType (LeanTween tween library, DentedPixel), for building and running off-engine.

/// <summary>
/// Ease curves a tween can follow; only the ones the game names, plus linear (the default).
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInCubic,
    easeOutCubic,
    easeInQuart,
    easeOutQuart
}
