using System;
using System.Collections.Generic;

namespace BelleLix.Utilities
{
    /// <summary>
    /// A dictionary whose indexer never throws for a missing key: it creates and keeps the value
    /// through GetDefault when that is set, and returns default(TValue) otherwise.
    /// </summary>
    public class AdvancedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public Func<TKey, TValue> GetDefault { get; set; }

        public new TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (TryGetValue(key, out value))
                {
                    return value;
                }

                if (GetDefault == null)
                {
                    return default(TValue);
                }

                value = GetDefault(key);
                base[key] = value;
                return value;
            }
            set { base[key] = value; }
        }
    }
}
