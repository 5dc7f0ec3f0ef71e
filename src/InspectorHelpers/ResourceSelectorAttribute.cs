using System;
using UnityEngine;

namespace InspectorHelpers
{
    /// <summary>
    /// Inspector hint: the string field holds a Resources path to an asset of resourceType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ResourceSelectorAttribute : PropertyAttribute
    {
        public Type resourceType { get; private set; }

        public ResourceSelectorAttribute(Type resourceType)
        {
            this.resourceType = resourceType;
        }
    }
}
