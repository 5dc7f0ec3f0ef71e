using System;
using UnityEngine;

namespace InspectorHelpers
{
    /// <summary>
    /// Inspector hint: show the array as a reorderable list, its entries labelled with the names
    /// of LabelsEnumType's values when set (entry i is the enum value i).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableListAttribute : PropertyAttribute
    {
        public Type LabelsEnumType { get; set; }
    }
}
