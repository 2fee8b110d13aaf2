using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace ApprovalCenter
{
    public static class DeepCopyExtensions
    {
        /// <summary>
        /// Types treated as immutable and copied by reference; typeof(Enum) itself never matches a
        /// concrete enum, hence the IsEnum check.
        /// </summary>
        private static List<Type> ValueTypes = new List<Type>()
        {
            typeof(Enum),
            typeof(String),
            typeof(Char),
            typeof(Guid),
            typeof(Boolean),
            typeof(Byte),
            typeof(Int16),
            typeof(Int32),
            typeof(Int64),
            typeof(Single),
            typeof(Double),
            typeof(Decimal),
            typeof(SByte),
            typeof(UInt16),
            typeof(UInt32),
            typeof(UInt64),
            typeof(DateTime),
            typeof(DateTimeOffset),
            typeof(TimeSpan),
        };

        public static bool IsValueType(this Type type)
        {
            return type.IsEnum || ValueTypes.Any(x => x == type);
        }

        /// <summary>
        /// Requires every copied reference type to have a public parameterless constructor, because
        /// copying goes through Activator; only settable properties are copied, through SetValue.
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            return (T)ObjectDeepCopy(obj);
        }

        private static object ObjectDeepCopy(object obj)
        {
            if (obj == null) { return null; }

            var type = obj.GetType();

            if (IsValueType(type)) { return obj; }

            // A list's items are copied one by one below; its other properties go through this same
            // path.
            var resultObj = Activator.CreateInstance(type);

            foreach (var prop in type.GetRuntimeProperties())
            {
                // Read-only and indexed properties (a list's Count and items) cannot be copied here.
                if (!prop.CanWrite || prop.GetIndexParameters().Length > 0) { continue; }
                // get property value
                if (IsValueType(prop.PropertyType))
                {
                    prop.SetValue(resultObj, prop.GetValue(obj));
                }
                else
                {
                    // Recurses per property, so a cyclic object graph never terminates.
                    prop.SetValue(resultObj, DeepCopy<object>(prop.GetValue(obj)));
                }
            }
            if (obj is System.Collections.IList list)
            {
                foreach (var item in list) { ((System.Collections.IList)resultObj).Add(ObjectDeepCopy(item)); }
            }

            return resultObj;
        }
    }
}
