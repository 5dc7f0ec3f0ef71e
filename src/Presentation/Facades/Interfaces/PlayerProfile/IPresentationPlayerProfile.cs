namespace Presentation.Facades.Interfaces.PlayerProfile
{
    /// <summary>
    /// The player profile presenter as the profile logic binds to it; the logic reaches it through
    /// the bridge events it raises.
    /// </summary>
    public interface IPresentationPlayerProfile
    {
    }
}
