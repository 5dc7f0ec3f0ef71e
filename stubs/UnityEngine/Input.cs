// Stand-in for UnityEngine.Input (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // No keyboard, buttons or mouse off-engine: taps come in as clicks from the host instead.
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetButton(string buttonName)
        {
            return false;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return false;
        }
    }
}
