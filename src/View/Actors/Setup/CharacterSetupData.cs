/*
 * Holds the serialized description of one kind of character, and CharactersSetupDataSet keeps one
 * per kind. characterTypeKey decides which persons it applies to, and the nested BodyPart and
 * AnimationsSetupData entries describe meshes, textures and clips. RuntimeCharacterSetupData holds
 * the resolved form of these: parameter hashes, clip arrays and part prefab arrays.
 */
using System;
using CustomAssets.Lists;
using UnityEngine;

namespace View.Actors.Setup
{
    /// <summary>
    /// How one kind of character is built and animated: its prefab, its body parts and its
    /// animation categories.
    /// </summary>
    [Serializable]
    public class CharacterSetupData
    {
        /// <summary>
        /// Parts of one body part type (indexed by PersonAppearance.BodyPart.PartType).
        /// </summary>
        [Serializable]
        public class BodyPart
        {
            [Tooltip("One list per variation (heads: per mood; torso and legs: per body type), indexed by mesh index; each prefab carries a SkinnedMeshRenderer.")]
            public GameObjectsList[] appearanceSets;
            [Tooltip("Cloth textures, indexed by clothes index.")]
            public Texture2DList texturesList;
            [Tooltip("Base material per race.")]
            public Material[] baseMaterials;
            public string clothMaterialParameterName = string.Empty;
        }

        /// <summary>
        /// One animation category ("IdleComplete", "IdlePassive", "Walking", "Equipment", "Social").
        /// </summary>
        [Serializable]
        public class AnimationsSetupData
        {
            public enum Mode
            {
                OverrideAnimationClip,
                SetSelectorParameterIndex,
            }

            public string name = string.Empty;
            /// <summary>
            /// New categories default to selecting a clip through the selector parameter rather
            /// than overriding a controller clip.
            /// </summary>
            public Mode mode = Mode.SetSelectorParameterIndex;
            [Tooltip("The clip of the controller that the chosen clip replaces (override mode).")]
            public string overrideClipName = string.Empty;
            [Tooltip("Value of the category parameter for this category.")]
            public int categoryParameterValue;
            public AnimationClipsList overrideAnimations;
        }

        /// <summary>
        /// A fresh key has an empty personTypeName and anyGender true, so MatchPerson accepts any
        /// non-null person; a setup left at this default catches every person that reaches it.
        /// </summary>
        public CharacterTypeKey characterTypeKey = new CharacterTypeKey();
        public GameObject characterPrefab;
        /// <summary>
        /// AnimationCompleteRouter watches integer parameters like this one and the selector; a
        /// change to either restarts its play count at zero.
        /// </summary>
        [Tooltip("Animator integer parameter that holds the category.")]
        public string animationCategoryParameter = string.Empty;
        [Tooltip("Animator integer parameter that holds the clip index within the category.")]
        public string animationSelectorParameter = string.Empty;
        [Tooltip("Seconds the character takes to step onto the equipment's approach point.")]
        public float exerciseApproachTransitionTime = 0.3f;
        /// <summary>
        /// Both arrays start empty rather than null, so a fresh instance can be looped over without
        /// null checks.
        /// </summary>
        public BodyPart[] bodyParts = new BodyPart[0];
        public AnimationsSetupData[] animationsSetup = new AnimationsSetupData[0];
    }
}
