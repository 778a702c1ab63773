/*
 * Stores one TEdge value per unordered pair of TNodes in a dictionary, so the indexer reads and
 * writes the same entry whichever order the two nodes are given in. Reading a pair that was never
 * set returns the default passed to the constructor.
 */
using System;
using System.Collections.Generic;

namespace BelleLix.MathEx.GraphAlgorithms
{
    public class EdgeSet<TNodes, TEdge>
    {
        Dictionary<KeyValuePair<TNodes, TNodes>, TEdge> _dict =
            new Dictionary<KeyValuePair<TNodes, TNodes>, TEdge>();


        public TEdge this[TNodes obj1, TNodes obj2]
        {
            get
            {
                // getPair puts the node with the larger hash code first, so (a, b) and (b, a)
                // build the same key.
                KeyValuePair<TNodes, TNodes> pair = getPair(obj1, obj2);
                if (_dict.ContainsKey(pair))
                    return _dict[pair];
                if (defaultValueSet)
                    return defaultValue;
                throw new ArgumentException("The pair of " + typeof(TNodes).ToString() + " is not assigned.");
            }
            set
            {
                KeyValuePair<TNodes, TNodes> pair = getPair(obj1, obj2);
                // Setting a pair adds it on first use and overwrites it afterwards.
                if (_dict.ContainsKey(pair))
                    _dict[pair] = value;
                else
                    _dict.Add(pair, value);
            }
        }

        // Sort the keyvalue pairs by hashcode
        KeyValuePair<TNodes, TNodes> getPair(TNodes obj1, TNodes obj2)
        {
            long hash1 = obj1.GetHashCode();
            long hash2 = obj2.GetHashCode();
            if (hash1 > hash2)
                return new KeyValuePair<TNodes, TNodes>(obj1, obj2);
            else
                return new KeyValuePair<TNodes, TNodes>(obj2, obj1);
        }

        public EdgeSet(TEdge defaultValue)
        {
            this.defaultValue = defaultValue;
            defaultValueSet = true;
        }

        TEdge defaultValue;
        bool defaultValueSet;
    }
}
