/*
 * ScriptableObject asset holding an ordered AnimationClip array, created from Unity's Create menu.
 */
using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'AnimationClip's List")]
	public class AnimationClipsList : ScriptableObject
	{
		[ReorderableList]
		public AnimationClip[] array;
	}
}
