using System;
using System.Globalization;
using Data;
using Data.Estate;
using Newtonsoft.Json;
using UnityEngine;

namespace Logic.Serialization.Converters
{
    /// <summary>
    /// Saves an estate type as its id (or null) and reads it back as the table's own instance.
    /// </summary>
    public class EstateTypeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(EstateType).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            EstateType estateType = value as EstateType;
            if (estateType == null)
                writer.WriteNull();
            else
                writer.WriteValue(estateType.id);
        }

        /// <summary>
        /// An id the tables do not know is logged and read as null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            int id = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            EstateType estateType;
            if (DataTables.instance.estateTypes.TryGetValue(id, out estateType))
                return estateType;

            Debug.LogErrorFormat("Saved estate type id {0} is not in the estate types table.", id);
            return null;
        }
    }
}
