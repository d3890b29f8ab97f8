/*
 * Stores values under a pair of keys by nesting one dictionary per outer key inside a dictionary
 * of those. The outer map and each inner map are created on first use. Adds and replaces go
 * through GetSubkeyDictionary, while lookups and removals read the outer map without creating
 * anything. The distinct-value queries gather the values for one outer key or for all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PM7.Selnorix
{
    public class MultiKeyDictionary<TKey, TSubkey, TValue>
    {
        internal class SubkeyDictionary : Dictionary<TSubkey, TValue> { }

        #region Fields
        private Dictionary<TKey, SubkeyDictionary> _Subkeys;
        #endregion

        #region Properties
        internal Dictionary<TKey, SubkeyDictionary> Subkeys
        {
            get
            {
                _Subkeys = _Subkeys ?? new Dictionary<TKey, SubkeyDictionary>();
                return _Subkeys;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Dictionary.Add rules apply at both levels: a repeated key and subkey pair throws
        /// ArgumentException, and a null key or subkey throws ArgumentNullException.
        /// </summary>
        public void Add(TKey key, TSubkey subkey, TValue value)
        {
            var subkeys = GetSubkeyDictionary(key);
            subkeys.Add(subkey, value);
        }

        public void Clear()
        {
            Subkeys.Clear();
        }

        public String KeyMessage(string message, TKey key, TSubkey subkey)
        {
            if (key == null)
                message += " for null key";
            else message += " for " + key.ToString();

            if (subkey == null)
                message += " using null subkey ";
            else message += " using subkey " + subkey.ToString();

            return message;
        }

        /// <summary>
        /// Removing the last subkey leaves an empty inner dictionary under the key, which
        /// TryGetDistinctValues then reports as false.
        /// </summary>
        public bool Remove(TKey key, TSubkey subkey)
        {
            SubkeyDictionary subkeys;

            if (Subkeys.TryGetValue(key, out subkeys))
            {
                return subkeys.Remove(subkey);
            }

            return false;
        }

        /// <summary>
        /// Removing first lets this succeed whether or not the pair already exists, where Add would
        /// throw on an existing pair.
        /// </summary>
        public void Replace(TKey key, TSubkey subkey, TValue value)
        {
            var subkeys = GetSubkeyDictionary(key);
            subkeys.Remove(subkey);
            subkeys.Add(subkey, value);
        }

        public bool TryGetDistinctValues(TKey key, out IEnumerable<TValue> values)
        {
            SubkeyDictionary subkeys;

            if (Subkeys.TryGetValue(key, out subkeys))
            {
                // The result reads the live inner dictionary lazily, so later changes under this
                // key show up when it is enumerated.
                values = subkeys.Values.Distinct();
                return values.Any();
            }

            values = null;
            return false;
        }

        public bool TryGetDistinctValues(out IEnumerable<TValue> values)
        {
            // Values from every key are copied into a list first, and Distinct then drops repeats,
            // such as one instance stored under two keys.
            var list = new List<TValue>();

            foreach (SubkeyDictionary subkeys in Subkeys.Values)
            {
                list.AddRange(subkeys.Values);
            }

            values = list.Distinct();
            return values.Any();
        }

        internal SubkeyDictionary GetSubkeyDictionary(TKey key)
        {
            SubkeyDictionary subkeys;

            if (!Subkeys.TryGetValue(key, out subkeys))
            {
                subkeys = new SubkeyDictionary();
                Subkeys.Add(key, subkeys);
            }

            return subkeys;
        }

        public bool TryGetValue(TKey key, TSubkey subkey, out TValue value)
        {
            SubkeyDictionary subkeys;

            if (Subkeys.TryGetValue(key, out subkeys))
            {
                return subkeys.TryGetValue(subkey, out value);
            }

            value = default(TValue);
            return false;
        }
        #endregion
    }
}
