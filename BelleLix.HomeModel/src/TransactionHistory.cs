using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// The undo history of a design: a snapshot of its world taken at each Record, after each
    /// change. Undo and Redo put an earlier or later snapshot in place of the world.
    /// </summary>
    public class TransactionHistory
    {
        private readonly HomeDesign _homeDesign;
        private readonly List<byte[]> _states = new List<byte[]>();
        /// <summary>
        /// The snapshot the design is in.
        /// </summary>
        private int _current;
        /// <summary>
        /// The snapshot last saved, or -1 once it has left the history.
        /// </summary>
        private int _savePoint;

        public TransactionHistory(HomeDesign homeDesign)
        {
            _homeDesign = homeDesign;
            Clear();
        }

        /// <summary>
        /// Raised when the history or the save point changes.
        /// </summary>
        public event Action StateChanged;

        public bool CanUndo
        {
            get { return _current > 0; }
        }

        public bool CanRedo
        {
            get { return _current < _states.Count - 1; }
        }

        /// <summary>
        /// Whether the design differs from the one last saved.
        /// </summary>
        public bool IsModified
        {
            get { return _current != _savePoint; }
        }

        /// <summary>
        /// Starts the history anew from the design as it is now, which counts as saved.
        /// </summary>
        public void Clear()
        {
            _states.Clear();
            _states.Add(TakeSnapshot());
            _current = 0;
            _savePoint = 0;
            OnStateChanged();
        }

        /// <summary>
        /// Records the design as it is now; the states that could be redone are dropped.
        /// </summary>
        public void Record()
        {
            _states.RemoveRange(_current + 1, _states.Count - _current - 1);
            if (_savePoint > _current)
            {
                _savePoint = -1;
            }
            _states.Add(TakeSnapshot());
            _current++;
            OnStateChanged();
        }

        public void Undo()
        {
            if (CanUndo)
            {
                _current--;
                RestoreHomeDesign();
            }
        }

        public void Redo()
        {
            if (CanRedo)
            {
                _current++;
                RestoreHomeDesign();
            }
        }

        public void SetSavePoint()
        {
            _savePoint = _current;
            OnStateChanged();
        }

        /// <summary>
        /// Puts the current snapshot in place of the world, which drops any change made since the
        /// last Record. The dimensions and the walking man move over to the new world (World.Memo).
        /// </summary>
        public void RestoreHomeDesign()
        {
            World world;
            using (MemoryStream stream = new MemoryStream(_states[_current]))
            {
                world = (World)new BinaryFormatter().Deserialize(stream);
            }

            World old = _homeDesign.World;
            object memo = old.Memo;
            old.DimensionContainer.Children = new ObservableCollection<HomeObject>();
            foreach (Man man in old.Children.OfType<Man>().ToList())
            {
                man.Detach();
            }
            world.Memo = memo;
            _homeDesign.World = world;
            OnStateChanged();
        }

        private byte[] TakeSnapshot()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, _homeDesign.World);
                return stream.ToArray();
            }
        }

        private void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged();
            }
        }
    }
}
