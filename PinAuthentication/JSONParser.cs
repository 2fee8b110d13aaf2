using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PinAuthentication
{
	public static class JSONParser
	{
		/// <summary>
		/// Serialises an object.
		/// </summary>
		/// <returns>The serialise object.</returns>
		/// <param name="obj">Object.</param>
		public static string SerialiseObject(object obj)
		{
			// Null members are left out of the output, so a null property produces no key at all.
			var settings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};

			return JsonConvert.SerializeObject(obj, settings);
		}

		/// <summary>
		/// Deserialises an object.
		/// </summary>
		/// <returns>The deserialise object.</returns>
		/// <param name="value">Value.</param>
		public static T DeserialiseObject<T>(string value)
		{
			var settings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};

			// Stays default(T) when parsing fails, so callers get null or zero rather than an
			// exception.
			T result = default(T);

			try
			{
				// Any parse error is swallowed; a malformed payload is indistinguishable from a
				// JSON null.
				result = JsonConvert.DeserializeObject<T>(value, settings);
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Create an object from a JSON string held inside a stream.
		/// </summary>
		/// <param name="stream">The Stream </param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T CreateFromJsonStream<T>(Stream stream)
		{
			// Unlike DeserialiseObject, this uses default settings and lets parse errors
			// propagate.
			var serializer = new JsonSerializer();

			// Disposing the reader also closes the caller's stream.
			using (var reader = new StreamReader(stream))
			{
				return (T)serializer.Deserialize(reader, typeof(T));
			}
		}

		/// <summary>
		/// Create an object from a JSON string
		/// </summary>
		/// <param name="stream">A Stream containing JSON data to deserialize.</param>
		public static object DeserializeFromStream (Stream stream)
		{
			var serializer = new JsonSerializer();

			using (var sr = new StreamReader(stream))
				using(JsonTextReader reader = new JsonTextReader(sr))
			{
				// Without a target type the result is a JToken tree or a primitive, not a model
				// object.
				return serializer.Deserialize(reader);
			}
		}

		/// <summary>
		/// Read multiple objects from a JSON stream.
		/// </summary>
		/// <returns>The objects read from the JSON stream.</returns>
		/// <param name="stream">Stream containing the objects.</param>
		/// <typeparam name="TResult">The 1st type parameter.</typeparam>
		public static IEnumerable<TResult> ReadJson<TResult> (Stream stream)
		{
			// Lazily evaluated: the stream is read only while the caller enumerates, and is closed
			// when enumeration ends.
			var serializer = new JsonSerializer();

			using (var reader = new StreamReader(stream))
				using (var jsonReader = new JsonTextReader(reader) { SupportMultipleContent = true })
			{
				// SupportMultipleContent lets concatenated top-level values like {..}{..} be read
				// one after another.
				while (jsonReader.Read())
				{
					yield return serializer.Deserialize<TResult>(jsonReader);
				}
			}
		}
	}
}
