/*
 * ScriptableObject asset holding an ordered Mesh array, created from Unity's Create menu.
 */
using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'Mesh'es List")]
	public class MeshesList : ScriptableObject
	{
		[ReorderableList]
		public Mesh[] array;
	}
}
