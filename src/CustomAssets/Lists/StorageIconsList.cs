using UnityEngine;
using InspectorHelpers;
using Data.PlayerProfile;

namespace CustomAssets.Lists
{
	/// <summary>
	/// Editor-made asset listing an icon and a name for each storage resource.
	/// </summary>
	[CreateAssetMenu(menuName = "Kingdom/'StorageIcon's List")]
	public class StorageIconsList : ScriptableObject
	{
		[System.Serializable]
		public struct StorageIconDesc
		{
			public Sprite sprite;
			public string name;
		}

		/// <summary>
		/// One entry per ResourceType value, in the enum's order.
		/// </summary>
		[ReorderableList(LabelsEnumType = typeof(ResourceType))]
		public StorageIconDesc[] items;
	}
}
