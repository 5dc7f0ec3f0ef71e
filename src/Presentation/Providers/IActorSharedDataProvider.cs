namespace Presentation.Providers
{
    /// <summary>
    /// Marks the presenter that owns a set of actors and hands them what they share.
    /// </summary>
    public interface IActorSharedDataProvider
    {
    }
}
