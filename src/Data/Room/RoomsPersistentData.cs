/*
 * Container that holds one RoomData for each string key.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Data.Room
{
	public class RoomsPersistentData
	{
		public Dictionary<string, RoomData> roomsData;
	}
}
