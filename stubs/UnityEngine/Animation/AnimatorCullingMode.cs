// Stand-in for UnityEngine.AnimatorCullingMode (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1
    }
}
