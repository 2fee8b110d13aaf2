// Stand-in for the SQLiteNetExtensions.Async package (not served here): the *WithChildrenAsync
// calls that 001's WebServiceMethods makes on App.conn, on top of sqlite-net. The only "children"
// 001 has are TextBlob properties, kept as JSON in the column that each one names.
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// Every row of T's table, with each TextBlob property read back from its JSON column.
        /// </summary>
        public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn) where T : new()
        {
            var rows = await conn.Table<T>().ToListAsync().ConfigureAwait(false);
            foreach (var row in rows)
            {
                TextBlobs.Read(row);
            }
            return rows;
        }

        /// <summary>
        /// The row with primary key pk, with its TextBlob properties read back; null when there is none.
        /// </summary>
        public static async Task<T> FindWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk) where T : new()
        {
            var row = await conn.FindAsync<T>(pk).ConfigureAwait(false);
            if (row != null)
            {
                TextBlobs.Read(row);
            }
            return row;
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Writes each TextBlob property as JSON into its named column, then inserts the row.
        /// </summary>
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element)
        {
            TextBlobs.Write(element);
            return conn.InsertAsync(element);
        }
    }

    /// <summary>
    /// Moves TextBlob properties to and from the string properties they name.
    /// </summary>
    static class TextBlobs
    {
        public static void Write(object element)
        {
            foreach (var (blob, text) in Pairs(element))
            {
                var value = blob.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public static void Read(object element)
        {
            foreach (var (blob, text) in Pairs(element))
            {
                var json = (string)text.GetValue(element);
                blob.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, blob.PropertyType));
            }
        }

        static IEnumerable<(PropertyInfo blob, PropertyInfo text)> Pairs(object element)
        {
            var type = element.GetType();
            foreach (var property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<TextBlobAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                var text = type.GetProperty(attribute.TextProperty);
                if (text == null || text.PropertyType != typeof(string))
                {
                    throw new System.InvalidOperationException(type.Name + "." + property.Name + ": TextBlob names no string property " + attribute.TextProperty);
                }
                yield return (property, text);
            }
        }
    }
}
