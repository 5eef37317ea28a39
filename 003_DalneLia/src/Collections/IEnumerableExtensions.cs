using System.Collections.Generic;
using System.Linq;

namespace DalneLia.Collections
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Casting a generic list whose type of items is read from an <see cref="object"/> collection.
        /// </summary>
        /// <typeparam name="T">the type items in source is about to cast</typeparam>
        /// <param name="source">An <see cref="IEnumerable{T}"/> that is collection of object. Its contained items is expected that their runtime type match the target cast type <typeparamref name="T"/>.</param>
        /// <returns><see cref="List{T}"/> with T casting from items provided from parameter <paramref name="source"/>.</returns>
        public static List<T> CastObjectCollectionToSpecifiedTypeList<T>(this IEnumerable<object> source)
        {
            return source.Cast<T>().ToList();
        }
    }
}
