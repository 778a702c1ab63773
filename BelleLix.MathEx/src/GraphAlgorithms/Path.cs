/*
 * Keeps an ordered list of distinct items together with a Cost that callers set. The list holds
 * the order and a hash set mirrors it for membership, so each mutator updates both. Duplicates are
 * refused: AddLast and AddFirst return false, Add and Insert drop them silently, and the indexer
 * setter throws DuplicateItemException. The set is not serialized and is rebuilt from the list
 * after deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BelleLix.Utilities.Serialization;

namespace BelleLix.MathEx.GraphAlgorithms
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.MathEx.Graph")]
    public class Path<TNode> : IList<TNode>
    {
        /// <summary>
        /// Not computed from the items; DijkstraSearch sets it to the summed weight or positive
        /// infinity.
        /// </summary>
        public double Cost { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Field initializers do not run on deserialization, so the set is created here before
            // being refilled from the restored list.
            _nodesPresent = new HashSet<TNode>();
            foreach (var node in _nodes)
            {
                _nodesPresent.Add(node);
            }
        }

        private List<TNode> _nodes = new List<TNode>();
        [NonSerialized]
        private HashSet<TNode> _nodesPresent = new HashSet<TNode>();
        public int Count { get { return _nodes.Count; } }

        public bool AddLast(TNode node)
        {
            if (!_nodesPresent.Add(node))
                return false;

            _nodes.Add(node);
            return true;
        }

        public bool AddFirst(TNode node)
        {
            if (!_nodesPresent.Add(node))
                return false;

            _nodes.Insert(0, node);
            return true;
        }

        public bool Remove(TNode node)
        {
            if (!_nodesPresent.Remove(node))
                return false;

            // Items are distinct, so List.Remove deletes the only matching entry.
            _nodes.Remove(node);
            return true;
        }

        /// <summary>
        /// Only the order changes, so the membership set needs no update.
        /// </summary>
        public void Reverse()
        {
            _nodes.Reverse();
        }

        #region IList<TNode> Members

        public IEnumerator<TNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        public int IndexOf(TNode item)
        {
            return _nodes.IndexOf(item);
        }

        public void Insert(int index, TNode item)
        {
            if (!_nodesPresent.Add(item))
                return;
            _nodes.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            if (!_nodesPresent.Remove(_nodes[index]))
                return;
            _nodes.RemoveAt(index);
        }

        public TNode this[int index]
        {
            get
            {
                return _nodes[index];
            }
            set
            {
                // The new value is checked before the old one is removed, so assigning any item
                // already present, even the one at that index, throws.
                if (!_nodesPresent.Add(value))
                    throw new DuplicateItemException();
                var oldValue = _nodes[index];
                _nodesPresent.Remove(oldValue);
                _nodes[index] = value;
            }
        }

        public void Add(TNode item)
        {
            // The returned bool is dropped, so adding a duplicate through ICollection does nothing
            // and reports no error.
            AddLast(item);
        }

        public void Clear()
        {
            _nodesPresent.Clear();
            _nodes.Clear();
        }

        public bool Contains(TNode item)
        {
            // Answered from the hash set rather than by scanning the list.
            return _nodesPresent.Contains(item);
        }

        public void CopyTo(TNode[] array, int arrayIndex)
        {
            _nodes.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

    }

    public class DuplicateItemException : Exception { }
}
