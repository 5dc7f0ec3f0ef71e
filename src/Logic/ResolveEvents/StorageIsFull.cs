using Core.EventSystem;

namespace Logic.ResolveEvents
{
    /// <summary>
    /// A reward was refused because the storage cannot take it; the presentation warns the player.
    /// </summary>
    public class StorageIsFull : StaticEvent<StorageIsFull.Delegate>
    {
        public delegate void Delegate();
    }
}
