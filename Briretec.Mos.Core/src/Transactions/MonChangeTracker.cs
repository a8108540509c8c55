/*
 * Keeps an undo and redo history of transactions for a context. A caller opens a transaction,
 * which takes the context's SyncRoot lock and keeps holding it. Inside the transaction, operations
 * are grouped under nested scopes. When the caller closes a successful transaction, it is
 * completed and pushed onto the undo stack, and the redo stack is emptied. Undo and Redo move
 * whole transactions between the two stacks, replay their operations under the matching
 * CurrentMode, and raise before/after events and property-change notifications. Committing runs
 * the injected before-commit callback, fixes the state of every affected object, clears both
 * stacks, then runs the optional after-commit callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

#pragma warning disable RCS1018

namespace Briretec.Mos.Core.Transactions
{
  public sealed class MonChangeTracker : INotifyPropertyChanged
  {
    #region INNER TYPES

    /// <summary>
    /// One level of a linked stack of scopes. Index is the operation count when the scope opened,
    /// so the operations added under this scope start at that index.
    /// </summary>
    private class MonOperationScope
    {
      public MonOperationScope(MonOperationScope previous, int index)
      {
        Previous = previous;

        // A negative start index is rejected; Previous may be null for the outermost scope.
        if (index < 0) { throw new ArgumentOutOfRangeException("index"); }

        Index = index;
      }

      #region PROPERTIES

      public int Index { get; }

      public MonOperationScope Previous { get; }

      #endregion
    }

    private class MonTransactionInner : MonTransaction
    {
      #region FIELDS

      private readonly List<IMonOperationBase> _operations = new List<IMonOperationBase>();

      private IMonDisplayTextPresenter[] _displays;

      private MonOperationScope _currentScope;

      #endregion

      #region CONSTRUCTOR

      internal MonTransactionInner(IMonContext context, MonTransactionDescriptor descriptor,
        MonTransactionSettings settings) : base(context, descriptor, settings)
      {
      }

      #endregion

      #region PROPERTIES

      public MonOperationScope CurrentScope => _currentScope;

      #endregion

      #region METHODS

      /// <summary>
      /// Pushes a new scope that starts at the current end of the operation list. Scopes can nest,
      /// and each new one links back to the enclosing one.
      /// </summary>
      public override void OpenScope()
      {
        lock (Context.SyncRoot)
        {
          var previous = _currentScope;
          _currentScope = new MonOperationScope(previous, _operations.Count);
        }
      }

      /// <summary>
      /// Pops the innermost scope. With performUndo, only the operations added since that scope
      /// opened are undone and removed. Without it, they stay in the list and count as part of the
      /// enclosing scope.
      /// </summary>
      public override void CloseScope(bool performUndo)
      {
        lock (Context.SyncRoot)
        {
          if (_currentScope == null) { throw new InvalidOperationException("The scope is closed"); }

          if (performUndo) { UndoInternal(_currentScope.Index); }

          _currentScope = _currentScope.Previous;
        }
      }

      public override void AddOperation(IMonOperationBase operation)
      {
        lock (Context.SyncRoot)
        {
          // Operations can only be recorded while at least one scope is open.
          if (_currentScope == null) { throw new InvalidOperationException("The scope is closed"); }

          _operations.Add(operation);
        }
      }

      /// <summary>
      /// Skips presenters whose state is dead, lost or not important. It also skips objects that
      /// are new and unmodified. Every other presenter gets RaiseDisplayText.
      /// </summary>
      private void RaiseDisplayPresenters()
      {
        if (_displays == null)
        {
          return;
        }

        foreach (var itemToBeUpdated in _displays)
        {
          var trackingItem = (IMonTrackingHelper)itemToBeUpdated;

          if (trackingItem.State.IsDead || trackingItem.State.IsLost || !trackingItem.State.IsImportant)
          {
            continue;
          }

          if (!trackingItem.State.IsNew || trackingItem.State.IsModified)
          {
            itemToBeUpdated.RaiseDisplayText();
          }
        }
      }

      /// <summary>
      /// Undoes operations from the last one back to lastIndex, in reverse order, while CurrentMode
      /// is Undo. The finally block restores the previous mode even if an operation throws.
      /// </summary>
      private void UndoInternal(int lastIndex)
      {
        lock (Context.SyncRoot)
        {
          var lastMode = Context.ChangeTracker.CurrentMode;

          Context.ChangeTracker.CurrentMode = MonChangeTrackerMode.Undo;

          try
          {
            for (var i = _operations.Count - 1; i >= lastIndex; i--) { _operations[i].Undo(); }

            // Example: a scope opened when there were 3 operations, and 2 more were added, so
            // Index is 3 and Count is 5. Operations 4 and 3 are undone, then 2 entries starting at
            // 3 are removed. When no scope is open, as in the public Undo, the list is kept so
            // that Redo can replay it.
            if (_currentScope != null) { _operations.RemoveRange(_currentScope.Index, _operations.Count - lastIndex); }
          }
          finally { Context.ChangeTracker.CurrentMode = lastMode; }
        }
      }

      public void Undo()
      {
        UndoInternal(0);
        RaiseDisplayPresenters();
      }

      /// <summary>
      /// Replays every operation in the order it was recorded, which is the reverse of Undo.
      /// </summary>
      public void Redo()
      {
        lock (Context.SyncRoot) { foreach (var op in _operations) { op.Redo(); } }

        RaiseDisplayPresenters();
      }

      /// <summary>
      /// Builds the list of display presenters once, and only for a client context. The presenter
      /// array is cached, so later calls just raise presenters again.
      /// </summary>
      public void Complete()
      {
        lock (Context.SyncRoot)
        {
          if (Context is IMonClientContext && _displays == null)
          {
            try
            {
              // 1. Filtering objects to be updated
              var count = 0;

              // First pass: counts distinct presenters. HandleStage works as a "seen" mark shared
              // by every reference to the same object. For example, operations affecting A, B,
              // then A again mark A and B once, so the count is 2.
              foreach (var x in _operations.SelectMany(op => op.AffectedItems.OfType<IMonDisplayTextPresenter>()))
              {
                // MetaInfo is a class, so the stage flag is written into the object's own MetaInfo.
                var metaInfo = ((IMonProvideObjectMetaInfo)x).MetaInfo;

                if (metaInfo.HandleStage == 1)
                {
                  continue;
                }

                metaInfo.HandleStage = 1;

                count++;
              }

              // 2. Note: 'x.HandleStage == 1' means that the object belongs to list to be handled

              var index = 0;

              _displays = new IMonDisplayTextPresenter[count];

              // Second pass: copies each marked object once. Setting its stage to 2 makes later
              // repeats skip it, so the array is filled exactly to count.
              foreach (var x in _operations.SelectMany(op => op.AffectedItems.OfType<IMonDisplayTextPresenter>()))
              {
                var metaInfo = ((IMonProvideObjectMetaInfo)x).MetaInfo;

                if (metaInfo.HandleStage != 1)
                {
                  continue;
                }

                _displays[index] = x;

                metaInfo.HandleStage = 2;

                index++;
              }

            }
            finally

            {
              // 3. Restore 'HandleStage'
              foreach (var x in _operations.SelectMany(op => op.AffectedItems.OfType<IMonDisplayTextPresenter>()))
              {
                ((IMonProvideObjectMetaInfo)x).MetaInfo.HandleStage = 0;
              }
            }
          }
        }

        RaiseDisplayPresenters();
      }

      /// <summary>
      /// Returns the operation list itself rather than a copy.
      /// </summary>
      public override IEnumerable<IMonOperationBase> Operations
      {
        get
        {
          lock (Context.SyncRoot) { return _operations; }
        }
      }

      public override bool IsEmpty
      {
        get
        {
          lock (Context.SyncRoot) { return _operations.Count == 0; }
        }
      }

      /// <summary>
      /// The text comes from the descriptor's caller info.
      /// </summary>
      public override string DisplayText => Descriptor.CallerInfo.GetTextDescription();

      #endregion
    }

    #endregion

    #region FIELDS

    private readonly IMonContext _context;

    /// <summary>
    /// One synchronous or one async before-commit callback must be supplied. CommitChanges needs
    /// the synchronous one, and CommitChangesAsync needs the async one.
    /// </summary>
    private readonly Action<MonCommitChangesParameters> _beforeCommitAction;

    private readonly Func<MonCommitChangesParameters, Task> _beforeCommitActionAsync;

    private readonly Action<MonCommitChangesParameters> _afterCommitAction;

    private readonly Func<MonCommitChangesParameters, Task> _afterCommitActionAsync;

    private MonChangeTrackerMode _currentMode;

    /// <summary>
    /// Non-null only between OpenTransaction and CloseTransaction.
    /// </summary>
    private MonTransactionInner _currentTransaction;

    #endregion

    #region CONSTRUCTOR

    /// <summary>
    /// The context is required, and at least one before-commit callback must be given. When both
    /// are missing, the exception names beforeCommitAction. The after-commit callbacks are
    /// optional.
    /// </summary>
    internal MonChangeTracker(IMonContext context, Action<MonCommitChangesParameters> beforeCommitAction, Func<MonCommitChangesParameters, Task> beforeCommitActionAsync, Action<MonCommitChangesParameters> afterCommitAction = null, Func<MonCommitChangesParameters, Task> afterCommitActionAsync = null)
    {
      if (context == null) { throw new ArgumentNullException(nameof(context)); }

      if (beforeCommitAction == null && beforeCommitActionAsync == null) { throw new ArgumentNullException(nameof(beforeCommitAction)); }

      _context = context;
      _beforeCommitAction = beforeCommitAction;
      _beforeCommitActionAsync = beforeCommitActionAsync;
      _afterCommitAction = afterCommitAction;
      _afterCommitActionAsync = afterCommitActionAsync;
    }

    #endregion

    #region EVENTS

    public event EventHandler<MonChangeTrackerBeforeUndoEventArgs> BeforeUndo;

    public event EventHandler<MonChangeTrackerAfterUndoEventArgs> AfterUndo;

    public event EventHandler<MonChangeTrackerBeforeUndoEventArgs> BeforeRedo;

    /// <summary>
    /// The redo events reuse the undo argument types. The final flag passed to the after-event
    /// argument is false for redo and true for undo.
    /// </summary>
    public event EventHandler<MonChangeTrackerAfterUndoEventArgs> AfterRedo;

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region METHODS

    private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void RaiseBeforeRedo(MonChangeTrackerBeforeUndoEventArgs e)
    {
      BeforeRedo?.Invoke(this, e);
    }

    private void RaiseAfterRedo(MonChangeTrackerAfterUndoEventArgs e)
    {
      AfterRedo?.Invoke(this, e);
    }

    /// <summary>
    /// Both the count and the stack itself are announced so that bindings to either are refreshed.
    /// </summary>
    private void RaiseUndoPropertyChanges()
    {
      RaisePropertyChanged("UndoStackCount");
      RaisePropertyChanged("UndoStack");
    }

    private void RaiseRedoPropertyChanges()
    {
      RaisePropertyChanged("RedoStackCount");
      RaisePropertyChanged("RedoStack");
    }

    internal bool IsOpen
    {
      get
      {
        lock (_context.SyncRoot) { return _currentTransaction != null; }
      }
    }

    /// <summary>
    /// Returns false, without changing anything, if a transaction is already open. Monitor.Enter
    /// adds a second hold on SyncRoot that outlives this lock block. Other threads that lock the
    /// context therefore wait until CloseTransaction calls Monitor.Exit.
    /// </summary>
    public bool OpenTransaction(MonTransactionDescriptor descriptor, MonTransactionSettings settings, MonProgressReporter reporter = null)
    {
      lock (_context.SyncRoot)
      {
        if (descriptor == null) { throw new ArgumentNullException(nameof(descriptor)); }

        // Check whether the transaction is currently opened
        if (_currentTransaction != null) { return false; }

        Monitor.Enter(_context.SyncRoot);

        _currentTransaction = new MonTransactionInner(_context, descriptor, settings)
        {
          Reporter = reporter
        };

        return true;
      }
    }

    /// <summary>
    /// Closes transaction by specifying its result
    /// </summary>
    public void CloseTransaction(MonTransactionResult result, bool raiseUndo)
    {
      lock (_context.SyncRoot)
      {
        if (result == null) { throw new ArgumentNullException(nameof(result)); }

        if (_currentTransaction == null) { throw new InvalidOperationException(Resources.Error_MonTransaction_OpenBeforeUsing); }

        try
        {
          if (_currentTransaction.CurrentScope != null) { throw new SomethingWentWrongException("The scope was not properly closed"); }

          switch (result.ResultType)
          {
            case MonTransactionResultType.Failed:
              throw result.Error;
            case MonTransactionResultType.Success:
              // Note that even if there is no operation, the transaction will be inserted to the undo stack
              _currentTransaction.Complete();
              _undoStack.Push(_currentTransaction);

              if (raiseUndo) { RaiseUndoPropertyChanges(); }

              // Note that the redo stack is cleared all the time when there is a new transaction added
              _redoStack.Clear();

              RaiseRedoPropertyChanges();

              break;
          }
        }
        finally
        {
          // The transaction's serial number goes back to the context only when the descriptor
          // belongs to this same context.
          if (_currentTransaction.Descriptor.ContextUid == _context.GetUid())
          {
            _context.SpecifySerialNumber(_currentTransaction.ActualSerialNumber);
          }

          _currentTransaction = null;

          // Releases the extra hold on SyncRoot taken in OpenTransaction. It runs even when a
          // failed result or an unclosed scope throws.
          Monitor.Exit(_context.SyncRoot);
        }
      }
    }

    private void RaiseBeforeUndo(MonChangeTrackerBeforeUndoEventArgs e)
    {
      BeforeUndo?.Invoke(this, e);
    }

    private void RaiseAfterUndo(MonChangeTrackerAfterUndoEventArgs e)
    {
      AfterUndo?.Invoke(this, e);
    }

    /// <summary>
    /// Each call returns a new random Guid.
    /// </summary>
    internal Guid GetNextTransactionId()
    {
      return Guid.NewGuid();
    }

    /// <summary>
    /// Yields affected objects newest first. The undo stack enumerates from its top, and each
    /// transaction's operations are walked in reverse. Every item is cast to IMonTrackingHelper.
    /// </summary>
    internal IEnumerable<IMonTrackingHelper> AffectedObjects
    {
      get
      {
        foreach (var transaction in _undoStack)
        {
          foreach (var operation in transaction.Operations.Reverse())
          {
            foreach (var affectedObject in operation.AffectedItems)
            {
              yield return (IMonTrackingHelper)affectedObject;
            }
          }
        }
      }
    }  

    /// <summary>
    /// Commits the tracked state of every object touched by transactions on the undo stack. With
    /// clearStack, it then empties both stacks and notifies listeners.
    /// </summary>
    internal void FixateInternal(bool clearStack)
    {
      foreach (var obj in AffectedObjects) { obj.State.CommitState(); }

      if (!clearStack) { return; }

      _undoStack.Clear();

      RaiseUndoPropertyChanges();

      _redoStack.Clear();

      RaiseRedoPropertyChanges();
    }

    /// <summary>
    /// Walks the context tree in pre-order. Nodes that are not IMonTrackingHelper are skipped. It
    /// throws on the first tracking node whose current state is neither Added nor Unchanged.
    /// </summary>
    private void CheckObjectStateAfterCommit()
    {
      MonTreeUtils.DepthFirstAction<IMonTrackingObject>(MonTreeTraversalOrder.PreOrder
        , _context
        , node => node.GetChildItems()
        , node =>
        {
          if (!(node is IMonTrackingHelper trackingNode))
          {
            return;
          }

          var state = trackingNode.State.Current;

          if (!state.OneOfValues(MonObjectState.Added, MonObjectState.Unchanged))
          {
            throw new SomethingWentWrongException($"The object must be in a fixed state (id = {node.GetId()})");
          }
        });
    }

    public void CommitChanges() => CommitChanges(MonCommitChangesParameters.Default);

    /// <summary>
    /// All three steps run under SyncRoot. If no synchronous before-commit callback exists, it
    /// throws before any state is fixed.
    /// </summary>
    public void CommitChanges(MonCommitChangesParameters @params)
    {
      lock (_context.SyncRoot)
      {
        // 1. Execute custom action if any
        (_beforeCommitAction ?? throw new InvalidOperationException("Sync action is unspecified")).Invoke(@params);

        // 2. Fixate internal state
        FixateInternal(true);

        // 3. Execute custom action after commit transaction
        _afterCommitAction?.Invoke(@params);
      }
    }

    public Task CommitChangesAsync() => CommitChangesAsync(MonCommitChangesParameters.Default);

    /// <summary>
    /// The callbacks are awaited outside the lock, because a monitor cannot be held across an
    /// await. Only the fixation step is locked, so other threads can change the tracker while a
    /// callback is running.
    /// </summary>
    public async Task CommitChangesAsync(MonCommitChangesParameters @params)
    {
      _ = _beforeCommitActionAsync ?? throw new InvalidOperationException("Async action is unspecified");

      await _beforeCommitActionAsync.Invoke(@params).ConfigureAwait(false);

      lock (_context.SyncRoot) { FixateInternal(true); }

      if (_afterCommitActionAsync == null) 
      {
        return;
      }

      await _afterCommitActionAsync.Invoke(@params).ConfigureAwait(false);
    }

    internal void Reproduce(MonTransaction transaction)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The count is clamped to the redo stack size. For example, asking for 5 with 2 available
    /// redoes 2. With zero or a negative count, nothing is replayed and no before/after events
    /// fire, but the property notifications are still raised.
    /// </summary>
    public void Redo(int numberOfTransactions)
    {
      lock (_context.SyncRoot)
      {
        var lastMode = CurrentMode;

        try
        {
          CurrentMode = MonChangeTrackerMode.Redo;

          var length = Math.Min(numberOfTransactions, _redoStack.Count);

          if (length > 0) { RaiseBeforeRedo(new MonChangeTrackerBeforeUndoEventArgs(length)); }

          var transactions = new List<MonTransaction>();

          for (int i = length - 1; i >= 0; i--)
          {
            var transaction = _redoStack.Pop();

            transaction.Redo();
            _undoStack.Push(transaction);

            // Transactions are collected in the order they are popped, so the most recently undone
            // one comes first.
            transactions.Add(transaction);
          }

          RaiseRedoPropertyChanges();
          RaiseUndoPropertyChanges();

          if (length > 0) { RaiseAfterRedo(new MonChangeTrackerAfterUndoEventArgs(length, transactions.ToArray(), false)); }
        }
        finally { CurrentMode = lastMode; }
      }
    }

    public void RedoAll()
    {
      Redo(_redoStack.Count);
    }

    public void RedoLast()
    {
      Redo(1);
    }

    /// <summary>
    /// raiseUndoEvents controls the before/after undo events. moveToRedo decides whether undone
    /// transactions can later be redone or are dropped. The count is clamped to the undo stack
    /// size, as in Redo.
    /// </summary>
    private void Undo(int numberOfTransactions, bool raiseUndoEvents, bool moveToRedo)
    {
      lock (_context.SyncRoot)
      {
        var lastMode = CurrentMode;

        try
        {
          CurrentMode = MonChangeTrackerMode.Undo;

          var length = Math.Min(numberOfTransactions, _undoStack.Count);

          if (raiseUndoEvents && length > 0) { RaiseBeforeUndo(new MonChangeTrackerBeforeUndoEventArgs(length)); }

          var transactions = new List<MonTransaction>();

          for (int i = length - 1; i >= 0; i--)
          {
            var transaction = _undoStack.Pop();

            transaction.Undo();
            if (moveToRedo) { _redoStack.Push(transaction); }

            transactions.Add(transaction);
          }

          RaiseUndoPropertyChanges();
          RaiseRedoPropertyChanges();

          if (raiseUndoEvents && length > 0) { RaiseAfterUndo(new MonChangeTrackerAfterUndoEventArgs(length, transactions.ToArray(), true)); }
        }
        finally { CurrentMode = lastMode; }
      }
    }

    /// <summary>
    /// writeToChangelog is passed through as the flag that raises the undo events.
    /// </summary>
    internal void UndoAllInternal(bool writeToChangelog, bool moveToRedo = false)
    {
      Undo(_undoStack.Count, writeToChangelog, moveToRedo);
    }

    public void UndoAll()
    {
      UndoAllInternal(true, true);
    }

    public void Undo(int numberOfTransactions)
    {
      Undo(numberOfTransactions, true, true);
    }

    public void UndoLast()
    {
      Undo(1, true, true);
    }

    /// <summary>
    /// Undoes everything without keeping it for redo, then empties the redo stack too, so both
    /// stacks end up empty.
    /// </summary>
    internal void TerminateInternal()
    {
      UndoAllInternal(true, false);
      _redoStack.Clear();
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Throws instead of returning null when no transaction is open. IsOpen is the check that does
    /// not throw.
    /// </summary>
    public MonTransaction CurrentTransaction
    {
      get
      {
        lock (_context.SyncRoot)
        {
          return _currentTransaction ?? throw new InvalidOperationException(Resources.Error_MonTransaction_OpenBeforeUsing);
        }
      }
    }

    private readonly Stack<MonTransactionInner> _undoStack = new Stack<MonTransactionInner>();

    public IEnumerable<MonTransaction> UndoStack
    {
      get
      {
        lock (_context.SyncRoot) { return _undoStack; }
      }
    }

    public int UndoStackCount => _undoStack.Count; // avoid sync

    private readonly Stack<MonTransactionInner> _redoStack = new Stack<MonTransactionInner>();

    public IEnumerable<MonTransaction> RedoStack
    {
      get
      {
        lock (_context.SyncRoot) { return _redoStack; }
      }
    }

    public int RedoStackCount => _redoStack.Count; // avoid sync

    /// <summary>
    /// Redo and Undo set this for the duration of a replay and restore the previous value in a
    /// finally block.
    /// </summary>
    public MonChangeTrackerMode CurrentMode
    {
      get
      {
        lock (_context.SyncRoot) { return _currentMode; }
      }
      set
      {
        lock (_context.SyncRoot) { _currentMode = value; }
      }
    }

    #endregion
  }
}
