// Stand-in for UnityEngine.UI.Outline (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // An outline effect on a graphic; only switched on and off.
    public class Outline : MonoBehaviour
    {
    }
}
