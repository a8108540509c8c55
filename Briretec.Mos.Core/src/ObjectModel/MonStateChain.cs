using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// The tracking states of an object since its last commit. The first item is the persisted
    /// state; every recorded change adds a state after the current one, undo and redo move along
    /// the chain, and a commit folds the chain into one persisted state.
    /// </summary>
    public sealed class MonStateChain
    {
        private readonly IMonTrackingObject _owner;
        private readonly List<MonStateChainItem> _items = new List<MonStateChainItem>();
        private int _position;

        public MonStateChain(IMonTrackingObject owner)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _items.Add(new MonStateChainItem(MonObjectState.New, false));
        }

        /// <summary>
        /// Raised on every change of the current state, after the object's own handler.
        /// </summary>
        public event EventHandler<MonStateChangedEventArgs> StateChanging;

        /// <summary>
        /// The current state.
        /// </summary>
        public MonObjectState Current => _items[_position].State;

        /// <summary>
        /// The state at the last commit.
        /// </summary>
        public MonObjectState Persisted => _items[0].State;

        /// <summary>
        /// Not stored yet: made since the last commit (it may be attached and changed since).
        /// </summary>
        public bool IsNew => Persisted == MonObjectState.New;

        public bool IsModified => Current == MonObjectState.Modified;

        /// <summary>
        /// Removed from the tree by a change that is not committed yet.
        /// </summary>
        public bool IsLost => Current == MonObjectState.Detached;

        /// <summary>
        /// Removed from the tree by a committed change, or a stored object removed by a change that
        /// is not committed yet (the save before the commit deletes it).
        /// </summary>
        public bool IsDead => Current == MonObjectState.Deleted || IsLost && !IsNew;

        /// <summary>
        /// Whether any change since the last commit, up to the current state, counts for the
        /// persisted object; coming into or leaving the tree always counts, except for an object
        /// never stored that has left it again.
        /// </summary>
        public bool IsImportant
        {
            get
            {
                if (IsNew && IsLost)
                    return false;

                for (var i = 1; i <= _position; i++)
                {
                    var item = _items[i];
                    if (item.IsImportant || item.State == MonObjectState.Attached || item.State == MonObjectState.Detached)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Records a new state after the current one; states undone before are dropped. Without
        /// overwriteInPersisted a change of the object's content does not count for the persisted
        /// object (see <see cref="IsImportant"/>).
        /// </summary>
        public void SetNewState(MonObjectState state, bool overwriteInPersisted = true)
        {
            Append(MonStateChangedSource.New, state, overwriteInPersisted);
        }

        /// <summary>
        /// Sets the state an operation assigns when it is reproduced.
        /// </summary>
        public void ForcedState(MonObjectState state)
        {
            Append(MonStateChangedSource.Forced, state, true);
        }

        public void UndoState()
        {
            // The persisted state can't be undone.
            if (_position == 0)
                throw new InvalidOperationException(Resources.Error_AttemptToDeleteImmutableState);

            var previous = _items[_position];
            _position--;
            Raise(MonStateChangedSource.Undo, previous, _items[_position]);
        }

        public void RedoState()
        {
            if (_position == _items.Count - 1)
                throw new InvalidOperationException(Resources.Error_MonStateChain_RedoIsUnavaliable);

            var previous = _items[_position];
            _position++;
            Raise(MonStateChangedSource.Redo, previous, _items[_position]);
        }

        /// <summary>
        /// Folds the states up to the current one into the persisted state: an object that came
        /// into the tree is Added, one that left it is Deleted, any other is Unchanged. Undone
        /// states are dropped; with no change since the last commit nothing is raised.
        /// </summary>
        public void CommitState()
        {
            if (_position == 0)
            {
                if (_items.Count > 1)
                    _items.RemoveRange(1, _items.Count - 1);
                return;
            }

            var wasPresent = IsPresent(_items[0].State);
            var isPresent = wasPresent;
            for (var i = 1; i <= _position; i++)
            {
                switch (_items[i].State)
                {
                    case MonObjectState.Attached:
                    case MonObjectState.Added:
                        isPresent = true;
                        break;
                    case MonObjectState.Detached:
                    case MonObjectState.Deleted:
                        isPresent = false;
                        break;
                }
            }

            MonObjectState result;
            if (isPresent)
                result = wasPresent ? MonObjectState.Unchanged : MonObjectState.Added;
            else
                result = MonObjectState.Deleted;

            var previous = _items[_position];
            var next = new MonStateChainItem(result, false);

            _items.Clear();
            _items.Add(next);
            _position = 0;

            Raise(MonStateChangedSource.Commit, previous, next);
        }

        /// <summary>
        /// Marks the object as persisted and unchanged, forgetting its chain; nothing is raised.
        /// </summary>
        public void SetAsUnchanged()
        {
            _items.Clear();
            _items.Add(new MonStateChainItem(MonObjectState.Unchanged, false));
            _position = 0;
        }

        private static bool IsPresent(MonObjectState state)
        {
            switch (state)
            {
                case MonObjectState.New:
                case MonObjectState.Detached:
                case MonObjectState.Deleted:
                    return false;
                default:
                    return true;
            }
        }

        private void Append(MonStateChangedSource source, MonObjectState state, bool isImportant)
        {
            if (_position < _items.Count - 1)
                _items.RemoveRange(_position + 1, _items.Count - _position - 1);

            var previous = _items[_position];
            var next = new MonStateChainItem(state, isImportant);
            _items.Add(next);
            _position++;

            Raise(source, previous, next);
        }

        private void Raise(MonStateChangedSource source, MonStateChainItem previous, MonStateChainItem next)
        {
            var args = new MonStateChangedEventArgs(source, previous, next);

            (_owner as IMonTrackingObjectInternal)?.StateChangingHandler(_owner, args);

            StateChanging?.Invoke(_owner, args);
        }

        public override string ToString()
        {
            return string.Join(" > ", _items) + " @" + _position;
        }
    }
}
