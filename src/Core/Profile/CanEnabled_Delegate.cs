namespace Core.Profile
{
    /// <summary>
    /// Asked whether a HUD button may be used (or shown) right now.
    /// </summary>
    public delegate bool CanEnabled_Delegate();
}
