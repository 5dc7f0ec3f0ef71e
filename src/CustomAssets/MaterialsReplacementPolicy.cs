using System;
using UnityEngine;

namespace CustomAssets
{
    /// <summary>
    /// Named sets of material swaps. A policy replaces each listed material by its replacement and
    /// every other material by defaultReplacement (when set).
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Materials Replacement Policy")]
    public class MaterialsReplacementPolicy : ScriptableObject
    {
        [Serializable]
        public class MaterialPair
        {
            public Material original;
            public Material replacement;
        }

        [Serializable]
        public class Policy
        {
            public string name;
            public Material defaultReplacement;
            public MaterialPair[] pairs;
        }

        public Policy[] policies;

        public Policy FindPolicy(string policyName)
        {
            if (policies != null)
            {
                foreach (Policy policy in policies)
                {
                    if (policy != null && policy.name == policyName)
                    {
                        return policy;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The material that the named policy puts in place of original; original itself when the
        /// policy is unknown or leaves it.
        /// </summary>
        public Material GetReplacement(string policyName, Material original)
        {
            Policy policy = FindPolicy(policyName);
            if (policy == null)
            {
                return original;
            }
            if (policy.pairs != null)
            {
                foreach (MaterialPair pair in policy.pairs)
                {
                    if (pair != null && pair.original == original && pair.replacement != null)
                    {
                        return pair.replacement;
                    }
                }
            }
            return policy.defaultReplacement != null ? policy.defaultReplacement : original;
        }
    }
}
