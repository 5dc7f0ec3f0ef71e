using System;
using System.Globalization;
using Data;
using Newtonsoft.Json;
using UnityEngine;

namespace Logic.Serialization.Converters
{
    /// <summary>
    /// Saves an exercise as its id (or null) and reads it back as the table's own instance.
    /// </summary>
    public class ExerciseJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Exercise).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Exercise exercise = value as Exercise;
            if (exercise == null)
                writer.WriteNull();
            else
                writer.WriteValue(exercise.id);
        }

        /// <summary>
        /// An id the tables do not know is logged and read as null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            int id = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
            Exercise exercise;
            if (DataTables.instance.exercises.TryGetValue(id, out exercise))
                return exercise;

            Debug.LogErrorFormat("Saved exercise id {0} is not in the exercises table.", id);
            return null;
        }
    }
}
