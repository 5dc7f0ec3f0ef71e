// Stand-in for UnityEngine.Behaviour (Unity engine), for building and running the game off-engine.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                EngineHost.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && owner != null && !isDestroyed && owner.activeInHierarchy; }
        }
    }
}
