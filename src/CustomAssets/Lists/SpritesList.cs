using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	/// <summary>
	/// Editor-made asset listing Sprites in a reorderable inspector array.
	/// </summary>
	[CreateAssetMenu(menuName = "Kingdom/'Sprite's List")]
	public class SpritesList : ScriptableObject
	{
		[ReorderableList]
		public Sprite[] array;
	}
}
