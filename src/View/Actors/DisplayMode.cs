namespace View.Actors
{
    /// <summary>
    /// How the actors of a room are shown. Hidden (0) puts an actor on the "Hidden" layer and hides
    /// its overhead icon; Visible shows both.
    /// </summary>
    public enum DisplayMode
    {
        Hidden = 0,
        Visible = 1,
    }
}
