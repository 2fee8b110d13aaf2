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
        /// Requires every copied reference type to have a public parameterless constructor and
        /// settable properties, because copying goes through Activator and SetValue.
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

            // Collections and arrays are not copied element by element; only their properties are,
            // via this same path.
            var resultObj = Activator.CreateInstance(type);

            foreach (var prop in type.GetRuntimeProperties())
            {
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

            return resultObj;
        }
    }
}
