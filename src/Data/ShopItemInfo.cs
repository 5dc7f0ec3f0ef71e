/*
 * Defines shop categories, bank badge types and shop item types, plus a struct pairing an item
 * type with an id.
 */
using UnityEngine;

namespace Data
{
	public enum ShopItemCategory
	{
		EQUIPMENTS,
		DECORS,
		PAINTS,
		BANK,
		ADVERTISEMENT,
		SPORT_EQUIPMENTS,
		UNKNOWN,
	}

	public enum BankBadgeType
	{
		None,
		Best,
		Popular,
	}

	public enum UltimateShopItemType
	{
		None,
		Equip,
		Interior,
		Decor,
		SportEquip,
		SportResources,
		Bank
	}

	public struct UltimateShopNewInfo
	{
		public UltimateShopItemType type; 
		public int id;
	}
}
