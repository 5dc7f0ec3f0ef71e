using UnityEngine;
using InspectorHelpers;

namespace CustomAssets.Lists
{
	/// <summary>
	/// Editor-made asset listing Texture2Ds in a reorderable inspector array.
	/// </summary>
	[CreateAssetMenu(menuName = "Kingdom/'Texture2D's List")]
	public class Texture2DList : ScriptableObject
	{
		[ReorderableList]
		public Texture2D[] array;
	}
}
