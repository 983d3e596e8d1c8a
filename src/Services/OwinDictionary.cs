/*
 * The request fields RailApi reads, kept as an OWIN form collection keeps them: string keys match
 * without regard to case, and asking for a key that is not there gives null (the default value)
 * instead of throwing, so handlers can test owinForm["html"] != null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RailApp.Services
{
    public class OwinDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        readonly Dictionary<K, V> items = new Dictionary<K, V>(typeof(K) == typeof(string) ? (IEqualityComparer<K>)StringComparer.OrdinalIgnoreCase : EqualityComparer<K>.Default);

        public V this[K key]
        {
            get { return key != null && items.TryGetValue(key, out V value) ? value : default(V); }
            set { items[key] = value; }
        }

        /// <summary>
        /// A repeated key replaces the earlier value rather than throwing.
        /// </summary>
        public void Add(K key, V value)
        {
            items[key] = value;
        }

        public bool ContainsKey(K key)
        {
            return key != null && items.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
