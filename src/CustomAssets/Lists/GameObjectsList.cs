/*
 * ScriptableObject asset holding an ordered GameObject array, created from Unity's Create menu.
 */
using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'GameObject's List")]
	public class GameObjectsList : ScriptableObject
	{
		[ReorderableList]
		public GameObject[] array;
	}
}
