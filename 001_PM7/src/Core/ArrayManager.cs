/*
 * Wraps a dictionary whose lookups never fail for a missing key: reading an absent key returns
 * DefaultValue, and writing either replaces the stored value or adds a new entry. The dictionary
 * is created lazily and Clear just drops it, so the next access starts empty while DefaultValue is
 * kept.
 */
using System.Collections.Generic;

namespace PM7.Core
{
    public class ArrayManager<TKey,TValue>
    {
      
        Dictionary<TKey, TValue> _Values;
        Dictionary<TKey, TValue> Values
        {
            get
            {
                if (_Values == null)
                {
                    _Values = new Dictionary<TKey, TValue>();
                }
                return _Values;
            }
        }

        TValue _DefaultValue;
        public TValue DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }
        /// <summary>
        /// Reading a missing key does not add it, so the default value is never stored.
        /// </summary>
        public TValue this[TKey index]
        {
            get {
                var values = Values;
                if (values.ContainsKey(index))
                {
                    return values[index];
                }
                else
                {
                    return DefaultValue;
                }

            }
            set {

                var values = Values;
                if (values.ContainsKey(index))
                {
                    values[index] = value;
                }
                else
                {

                    values.Add(index, value);
                }
            }
        }

        public void Clear()
        {
            _Values = null;
        }
    }
}
