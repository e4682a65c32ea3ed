/*
 * Creates dictionaries that keep insertion order when enumerated, either empty or starting with
 * the entries of another dictionary; callers see only the IDictionary interface, not the concrete
 * type.
 */
using System.Collections.Generic;

namespace MaterialCatalog.MicroORM
{
    /// <summary>
    /// Dictionaries that enumerate in insertion order.
    /// </summary>
    public static class DictionaryFactory
    {
        public static IDictionary<K, V> CreateOrderedDictionary<K, V>()
        {
            return new OrderedDictionary<K, V>();
        }

        public static IDictionary<K, V> CreateOrderedDictionary<K, V>(IDictionary<K, V> copyFrom)
        {
            return new OrderedDictionary<K, V>(copyFrom);
        }
    }
}

namespace MaterialCatalog.MicroORM.Collections
{
}
