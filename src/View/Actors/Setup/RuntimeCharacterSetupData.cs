using UnityEngine;

namespace View.Actors.Setup
{
    /// <summary>
    /// A character setup resolved for use: the animator parameter hashes, the clips of each
    /// animation category, and the part prefabs and cloth textures of each body part.
    /// </summary>
    public class RuntimeCharacterSetupData
    {
        public class RuntimeBodyPartData
        {
            /// <summary>
            /// Per variation, the part prefabs by mesh index.
            /// </summary>
            public GameObject[][] partSets = new GameObject[0][];
            public Texture2D[] partTextures = new Texture2D[0];
        }

        public int animationCategoryParameterHash;
        public int animationSelectorParameterHash;
        public AnimationClip[][] animations = new AnimationClip[0][];
        public RuntimeBodyPartData[] bodyParts = new RuntimeBodyPartData[0];
    }
}
