// Stand-in for FastMapper: TypeAdapter.Adapt copies public properties by name, mapping enums,
// nullables, nested objects and collections; written from the calls in Melvanex.Application.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FastMapper
{
    /// <summary>
    /// Maps objects onto new or existing objects by public property name.
    /// </summary>
    public static class TypeAdapter
    {
        private static readonly ConcurrentDictionary<(Type, Type), PropertyInfo[][]> _plans =
            new ConcurrentDictionary<(Type, Type), PropertyInfo[][]>();

        /// <summary>
        /// Returns a new TDestination holding the source values; default when source is null.
        /// </summary>
        public static TDestination Adapt<TSource, TDestination>(TSource source)
        {
            return (TDestination)Map(source, typeof(TDestination));
        }

        /// <summary>
        /// Copies the source values onto the given destination and returns it.
        /// </summary>
        public static TDestination Adapt<TSource, TDestination>(TSource source, TDestination destination)
        {
            if (source != null && destination != null)
            {
                Copy(source, destination);
            }
            return destination;
        }

        /// <summary>
        /// Converts one value to the target type.
        /// </summary>
        private static object Map(object value, Type targetType)
        {
            if (value == null)
            {
                return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            }
            var sourceType = value.GetType();
            if (targetType.IsAssignableFrom(sourceType))
            {
                return value;
            }
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsEnum)
            {
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value);
            }
            if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
            {
                return value is IConvertible ? Convert.ChangeType(value, type) : Map(null, targetType);
            }
            if (value is IEnumerable items && !(value is string))
            {
                var elementType = ElementType(targetType);
                if (elementType != null)
                {
                    return MapCollection(items, targetType, elementType);
                }
            }
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            var result = Activator.CreateInstance(type, true);
            Copy(value, result);
            return result;
        }

        /// <summary>
        /// Builds a List (or array, or the target collection) of mapped elements.
        /// </summary>
        private static object MapCollection(IEnumerable items, Type targetType, Type elementType)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var item in items)
            {
                list.Add(Map(item, elementType));
            }
            if (targetType.IsArray)
            {
                var array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return targetType.IsInstanceOfType(list) ? list : Activator.CreateInstance(targetType, list);
        }

        /// <summary>
        /// The T of an array or IEnumerable&lt;T&gt; type; null otherwise.
        /// </summary>
        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            var enumerable = new[] { type }.Concat(type.GetInterfaces())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        /// <summary>
        /// Copies every matching property; a null never overwrites a non-nullable value.
        /// </summary>
        private static void Copy(object source, object destination)
        {
            var plan = _plans.GetOrAdd((source.GetType(), destination.GetType()), key => Plan(key.Item1, key.Item2));
            foreach (var pair in plan)
            {
                var value = pair[0].GetValue(source, null);
                var targetType = pair[1].PropertyType;
                if (value == null && targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                {
                    continue;
                }
                pair[1].SetValue(destination, Map(value, targetType), null);
            }
        }

        /// <summary>
        /// Pairs readable source properties with writable destination properties of the same name.
        /// </summary>
        private static PropertyInfo[][] Plan(Type sourceType, Type destinationType)
        {
            var sources = new Dictionary<string, PropertyInfo>();
            foreach (var property in sourceType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0
                    && !sources.ContainsKey(property.Name))
                {
                    sources.Add(property.Name, property);
                }
            }
            // A property hidden with "new" in a derived type is filled as well as the one hiding it.
            return destinationType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && sources.ContainsKey(p.Name))
                .Select(p => new[] { sources[p.Name], p })
                .ToArray();
        }
    }
}
