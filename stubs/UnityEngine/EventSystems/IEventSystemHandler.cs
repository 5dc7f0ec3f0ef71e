// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // Marks the interfaces through which input events reach components.
    public interface IEventSystemHandler
    {
    }
}
