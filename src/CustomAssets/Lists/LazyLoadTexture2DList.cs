/*
 * ScriptableObject asset holding an ordered LazyLoadTexture2D array, created from Unity's Create
 * menu, for textures referenced lazily.
 */
using Core.Assets;
using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'LazyLoadTexture2D's List")]
	public class LazyLoadTexture2DList : ScriptableObject
	{
		[ReorderableList]
		public LazyLoadTexture2D[] array;
	}
}
