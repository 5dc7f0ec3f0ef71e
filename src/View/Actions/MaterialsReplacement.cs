using System.Collections.Generic;
using CustomAssets;
using UnityEngine;

namespace View.Actions
{
    /// <summary>
    /// Swaps the materials of every renderer under the object by a named policy, and puts the
    /// originals back. The policy asset passed in is used, or this component's own when none is.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/Materials Replacement")]
    public class MaterialsReplacement : MonoBehaviour
    {
        public MaterialsReplacementPolicy policy;

        readonly Dictionary<Renderer, Material> originals = new Dictionary<Renderer, Material>();

        /// <summary>
        /// The policy now applied; null when the original materials are shown.
        /// </summary>
        public string currentPolicyName { get; private set; }

        public void ReplaceMaterials(string policyName, MaterialsReplacementPolicy policyOverride)
        {
            MaterialsReplacementPolicy usedPolicy = policyOverride != null ? policyOverride : policy;
            if (usedPolicy == null || usedPolicy.FindPolicy(policyName) == null)
            {
                Debug.LogWarningFormat("{0}: no materials replacement policy named '{1}'.", name, policyName);
                return;
            }
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                Material original;
                if (!originals.TryGetValue(renderer, out original))
                {
                    original = renderer.sharedMaterial;
                    originals.Add(renderer, original);
                }
                renderer.sharedMaterial = usedPolicy.GetReplacement(policyName, original);
            }
            currentPolicyName = policyName;
        }

        public void ResetBackMaterials()
        {
            foreach (KeyValuePair<Renderer, Material> pair in originals)
            {
                if (pair.Key != null)
                {
                    pair.Key.sharedMaterial = pair.Value;
                }
            }
            originals.Clear();
            currentPolicyName = null;
        }
    }
}
