using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AlviVik.XAMLUtilities
{
    public static class ListHelpers
    {
        public static object Clone(object original)
        {
            return Clone(original, null);
        }

        /// <summary>
        /// Copies the original into the target, or into a new object of the original's type when the target is null
        /// </summary>
        /// <returns>The copy; strings, value types and null are their own copy</returns>
        public static object Clone(object original, object target)
        {
            if (original == null || original is string || original.GetType().IsValueType)
                return original;

            if (target == null)
                target = Activator.CreateInstance(original.GetType());

            var copyable = target as ICopyable;
            if (copyable != null)
                copyable.Copy(original);
            else
                target.CopyProperties(original);
            return target;
        }

        /// <summary>
        /// Creates a wrapper like the prototype, or of the list's element type, around a new model; the list is left as it is
        /// </summary>
        public static object CreateNewObject(IList list, IWrapperViewModel prototype)
        {
            var wrapper = (IWrapperViewModel)Activator.CreateInstance(prototype != null ? prototype.GetType() : list.GetElementType());
            wrapper.Model = wrapper.CreateNewModel();
            return wrapper;
        }

        public static void AddRange<TElementType>(ICollection<TElementType> list, IEnumerable<TElementType> items)
        {
            foreach (var item in items)
                list.Add(item);
        }

        /// <summary>
        /// The type of the elements of the list, object when it doesn't say
        /// </summary>
        public static Type GetElementType(this IEnumerable list)
        {
            var type = list.GetType();
            if (type.IsArray)
                return type.GetElementType();

            var enumerable = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        /// <summary>
        /// Inserts the item at the index, padding the list with nulls up to it
        /// </summary>
        public static void PadAndInsert(this IList list, int index, object item)
        {
            while (list.Count < index)
                list.Add(null);
            list.Insert(index, item);
        }

        public static TElementType FindByID<TElementType>(this IEnumerable<TElementType> list, string id) where TElementType : IDataItem
        {
            return list.FirstOrDefault(item => item != null && item.ID == id);
        }

        public static TElementType FindByName<TElementType>(this IEnumerable<TElementType> list, string name) where TElementType : INamedObject
        {
            return list.FirstOrDefault(item => item != null && item.Name == name);
        }

        /// <summary>
        /// The chain of objects from start, each next one given by next, up to the first null
        /// </summary>
        public static IEnumerable<TElementType> ToList<TElementType>(this TElementType start, Func<TElementType, TElementType> next) where TElementType : class
        {
            for (var item = start; item != null; item = next(item))
                yield return item;
        }

        /// <summary>
        /// Copies the readable and writable public properties of the source onto the target, but those named in except
        /// </summary>
        public static void CopyProperties(this object target, object source, params string[] except)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                if (property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 && !except.Contains(property.Name))
                    property.SetValue(target, property.GetValue(source, null), null);
            }
        }
    }
}
