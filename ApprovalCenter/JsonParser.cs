/*
 * Wraps Json.NET to turn objects into JSON and back, from strings or streams. The string methods
 * skip null values when writing and ignore unknown members when reading. The stream methods use a
 * default serializer without those settings. ReadJson reads a stream holding several JSON values
 * in a row and yields each one lazily.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


namespace ApprovalCenter
{
    public static class JSONParser
    {
        public static string SerialiseObject(object obj)
        {
            var settings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };

            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T DeserialiseObject<T>(string value)
        {
            var settings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };

            // Any exception while parsing is swallowed and default(T) is returned, so a null or
            // zero result may mean either bad JSON or a JSON null.
            T result = default(T);
            try
            {
                result = JsonConvert.DeserializeObject<T>(value, settings);
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static T CreateFromJsonStream<T>(Stream stream)
        {
            JsonSerializer serializer = new JsonSerializer();

            // Disposing the StreamReader also closes the caller's stream.
            using (StreamReader sr = new StreamReader(stream))
            {
                return (T)serializer.Deserialize(sr, typeof(T));
            }
        }

        public static object DeserializeFromStream(Stream stream)
        {
            JsonSerializer serializer = new JsonSerializer();

            using (StreamReader sr = new StreamReader(stream))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                // Without a target type, Json.NET returns objects such as JObject, JArray or a
                // primitive value.
                return serializer.Deserialize(reader);
            }
        }

        public static IEnumerable<TResult> ReadJson<TResult>(Stream stream)
        {
            var serializer = new JsonSerializer();

            using (StreamReader streamReader = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(streamReader))
            {
                // Lets the reader continue past the end of one top-level value, so the input
                // {"a":1}{"a":2} yields two items.
                reader.SupportMultipleContent = true;

                while (reader.Read())
                {
                    // This runs only as the caller enumerates, and the stream stays open until
                    // enumeration ends or the enumerator is disposed.
                    yield return serializer.Deserialize<TResult>(reader);
                }
            }
        }
    }
}
