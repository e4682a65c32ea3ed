// Stands in for MvvmCross.Binding.Extensions (the IEnumerable extensions) of MvvmCross: position access on untyped item sources.
using System;
using System.Collections;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null)
            {
                return 0;
            }

            if (items is ICollection collection)
            {
                return collection.Count;
            }

            var count = 0;
            var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            ArgumentNullException.ThrowIfNull(items);
            if (items is IList list)
            {
                return list[position];
            }

            var index = 0;
            foreach (var item in items)
            {
                if (index++ == position)
                {
                    return item;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(position), position, "No item at this position");
        }
    }
}
