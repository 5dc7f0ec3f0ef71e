// Stand-in for UnityEngine.ParticleSystem (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A particle effect; only whether it emits is kept.
    public sealed class ParticleSystem : Component
    {
        bool emissionEnabled = true;

        // A view of the system's emission settings; writes go straight to the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }
    }
}
