/*
 * ScriptableObject asset holding an ordered AudioClip array, created from Unity's Create menu.
 */
using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'AudioClip's List")]
	public class AudioClipsList : ScriptableObject
	{
		[ReorderableList]
		public AudioClip[] array;
	}
}
