/*
 * ScriptableObject asset holding one sprite entry per item, with the inspector list given
 * RankAchievementType as its LabelsEnumType.
 */
using UnityEngine;
using InspectorHelpers;
using Data;

namespace CustomAssets.Lists
{
	[CreateAssetMenu(menuName = "Kingdom/'RankAchievementIcon's List")]
	public class RankAchievementIconList : ScriptableObject
	{
		/// <summary>
		/// Serializable so that Unity saves and edits each entry inline within the items array.
		/// </summary>
		[System.Serializable]
		public struct RankAchievementItemDesc
		{
			public Sprite sprite;
		}

		[ReorderableList(LabelsEnumType = typeof(RankAchievementType))]
		public RankAchievementItemDesc[] items;
	}
}
