using Logic.Core;
using Newtonsoft.Json;

namespace Data
{
	/// <summary>
	/// Opt-in serialization: only shopResources is saved. The item arrays are read from the shared
	/// data tables every time and are never stored.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class SportShopData
	{
		[JsonProperty]
		public SportShopResourceLogic[] shopResources = new SportShopResourceLogic[0];

		/// <summary>
		/// The gameCore argument is accepted but not used.
		/// </summary>
		public SportShopData(IGameCore gameCore)
		{
		}

		public SportEquipData[] trainersItems
		{
			get
			{
				return DataTables.instance.sportEquipment;
			}
		}

		public SportResourceData[] consumablesItems
		{
			get
			{
				return DataTables.instance.sportResources;
			}
		}
	}
}
