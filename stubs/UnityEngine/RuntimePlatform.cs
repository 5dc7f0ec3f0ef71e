// Stand-in for UnityEngine.RuntimePlatform (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }
}
