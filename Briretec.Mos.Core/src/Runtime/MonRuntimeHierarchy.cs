/*
 * Keeps a parent runtime node's children in a doubly linked list sorted by object type and current
 * id, so that FindChild can locate a child by binary search. Each child stores its own list node
 * in _currentNode, which lets Detach and reordering remove it without a search. Attach inserts the
 * child at its sorted position, sets its parent, subscribes to its snapshot events when its id can
 * change, and raises StructureChanged; Detach undoes these steps in the same order. When a child's
 * original id changes, the child is moved to its new sorted position and ChildIdChanging and
 * ChildIdChanged are raised. All list access locks on the list itself, and events are raised after
 * that lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime
{
    // 运行值层级结构
    public abstract class MonRuntimeHierarchy : IMonRuntimeHierarchy
    {
        // ============================= MEMBERS ==================================

        // 子结点列表
        private readonly LinkedList<IMonRuntimeObject> _childNodeList = new LinkedList<IMonRuntimeObject>();

        // 当前结点指针
        private LinkedListNode<IMonRuntimeObject> _currentNode;

        // ============================= EXTERNAL METHODS ============================

        public event EventHandler<MonObjectIdChangedEventArgs> ChildIdChanging;
        public event EventHandler<MonObjectIdChangedEventArgs> ChildIdChanged;

        public event EventHandler<MonRuntimeStructureChangedArgs> StructureChanged;

        public abstract void DetachFromParent(MonPipelineParameters @params);

        public abstract void SetParent(IMonRuntimeHierarchy newParent);

        public abstract void SavePreviousSnapshot();

        // ============================ CTORS & DTOR =============================

        protected MonRuntimeHierarchy()
        {
        }

        // ============================= METHODS ====================================

        // 以二分查找方式插入子结点，保持子结点列表有序
        private void InsertChildWithBinarySearch(ObjectModel.MonIdBase id, MonRuntimeHierarchy subject)
        {
            var subjectObj = (IMonRuntimeObject) subject;
            // The new child is keyed by its object type and the id passed in, while existing
            // children are keyed by their current id; MonChildNodeComparer orders these pairs.
            var (_, searchResult) = _childNodeList.BinarySearch(
                    new MonChildNodeInfo(subjectObj.ObjectType, id),
                    MonChildNodeComparer.Instance,
                    x => new MonChildNodeInfo(x.ObjectType, x.GetId(MonRuntimeStateType.Current)));

            // A null node from the search means the child goes at the end; otherwise it goes
            // before the returned node, which keeps the list ordered.
            var result = searchResult == null
                ? _childNodeList.AddLast(subjectObj)
                : _childNodeList.AddBefore(searchResult, subjectObj);

            // The child keeps a reference to its own node so that Detach and reordering can remove
            // it directly.
            subject._currentNode = result;
        }

        private void ChildOnSnapshotChanging(object sender, MonRuntimeObjectSnapshotChangingEventArgs e)
        {
            var obj = (IMonRuntimeObject) sender;
            // The previous prototype gives the id before the change, and the object's creator
            // gives the id being applied; if they are equal there is no rename, so no event is
            // raised.
            var originId = e.PreviousPrototype.GetOriginalId();
            var changeId = obj.GetCreator().GetId();
            if (originId == changeId)
                return;

            var args = new MonObjectIdChangedEventArgs(obj, originId, changeId);
            ChildIdChanging?.Invoke(this, args);
        }

        private void ChildOnSnapshotChanged(object sender, MonRuntimeObjectSnapshotChangedEventArgs e)
        {
            var changeId = e.CurrentPrototype.GetOriginalId();
            // Only an id change alters the sort key, so other snapshot changes leave the child
            // where it is.
            if (e.PreviousPrototype.GetOriginalId() == changeId)
                return;

            lock (_childNodeList)
            {
                var subject = (MonRuntimeHierarchy) sender;
                // Removing the child and reinserting it under its new id keeps the list sorted, so
                // FindChild's binary search stays correct after a rename.
                _childNodeList.Remove(subject._currentNode);
                InsertChildWithBinarySearch(changeId, subject);
            }

            var args = new MonObjectIdChangedEventArgs((IMonRuntimeObject) sender, e.PreviousPrototype.GetOriginalId(), changeId);
            // This is raised outside the lock, so handlers run while the list is unlocked.
            ChildIdChanged?.Invoke(this, args);
        }

        protected virtual void OnChildAttached([NotNull] IMonRuntimeObject child)
        {
            // A child whose id cannot change never needs reordering, so no snapshot handlers are
            // attached; OnChildDetached applies the same check, so the unsubscriptions match the
            // subscriptions.
            if (!child.GetId(MonRuntimeStateType.Current).CanBeChanged)
                return;
            child.SnapshotChanging += ChildOnSnapshotChanging;
            child.SnapshotChanged += ChildOnSnapshotChanged;
        }

        // 将已经创建的运行值子对象接管到当前树中。
        // 备注：
        // 因为用于保存子结点列表使用了双向链表，所以认为在调用此接口之前已经为指定的子结点进行了初始化工作；
        // 如果传入的子结点参数 child 已经属于另一个结点，那么不会自动执行 Detach 方法，如果运行时发生冲突，那么子结点的当前结点指针将会被修改。
        public void Attach(MonPipelineParameters @params, IMonRuntimeObject child)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));

            if (ReferenceEquals(this, child))
                throw new ArgumentException(nameof(child));

            lock (_childNodeList)
            {
                // The cast requires the child to derive from MonRuntimeHierarchy; any other
                // IMonRuntimeObject implementation throws InvalidCastException here.
                var subject = (MonRuntimeHierarchy) child;
                InsertChildWithBinarySearch(child.GetId(MonRuntimeStateType.Current), subject);
            }
            // The child is already in the list before its parent is set, before its handlers are
            // attached and before StructureChanged is raised.
            child.SetParent(this);

            OnChildAttached(child);

            var args = new MonRuntimeStructureChangedArgs(MonRuntimeStructureChangedMode.Attach, child, @params.Reporter);
            StructureChanged?.Invoke(this, args);
        }

        // 释放指定的子结点
        protected virtual void OnChildDetached([NotNull] IMonRuntimeObject child)
        {
            if (!child.GetId(MonRuntimeStateType.Current).CanBeChanged)
                return;
            child.SnapshotChanging -= ChildOnSnapshotChanging;
            child.SnapshotChanged -= ChildOnSnapshotChanged;
        }

        // 将子结点的接管从当前树中释放。
        public void Detach(MonPipelineParameters @params, IMonRuntimeObject child)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));

            lock (_childNodeList)
            {
                var subject = (MonRuntimeHierarchy) child;
                // LinkedList.Remove throws ArgumentNullException when the node is null, as for a
                // child that was never attached or was already detached, and
                // InvalidOperationException when the node belongs to another parent's list.
                _childNodeList.Remove(subject._currentNode);
                // A null pointer marks the child as belonging to no list.
                subject._currentNode = null;
            }

            child.SetParent(null);

            OnChildDetached(child);

            var args = new MonRuntimeStructureChangedArgs(MonRuntimeStructureChangedMode.Detach, child, @params.Reporter);
            StructureChanged?.Invoke(this, args);
        }

        // 复制所有子结点的类型强转后的列表
        public void CopyChildNodes<T>(out T[] list)
            where T : IMonRuntimeHierarchy
        {
            lock (_childNodeList)
            {
                // OfType drops children that are not T, so the array can be shorter than the
                // number of children.
                list = _childNodeList.OfType<T>().ToArray();
            }
        }

        public IEnumerable<T> ChildNodes<T>()
            where T : IMonRuntimeHierarchy
        {
            // The children are copied under the lock, so callers enumerate a snapshot.
            lock (_childNodeList)
                return _childNodeList.OfType<T>().ToArray();
        }

        // 逐个获取子结点
        public IEnumerable<T> ChildNodesThroughNext<T>()
            where T : IMonRuntimeHierarchy
        {
            LinkedListNode<IMonRuntimeObject> current;
            lock (_childNodeList)
            {
                // Each lock covers one step only, so other threads can attach or detach children
                // between steps; if the current node is removed in the meantime, its Next is null
                // and the walk stops early.
                current = _childNodeList.First;
            }

            while (current != null)
            {
                LinkedListNode<IMonRuntimeObject> next;
                T t;
                lock (_childNodeList)
                {
                    next = current.Next;
                    // A child that is not a T becomes default here and is skipped below.
                    t = current.Value is T value ? value : default(T);
                }

                if (!Equals(t, null))
                    yield return t;

                current = next;
            }
        }

        // 执行 IMonRuntimeObject.GoAction 时执行的动作
        protected virtual void GoActionCore()
        {
        }

        // 执行 IMonRuntimeObject.GoAction
        public void GoAction()
        {
            // Subclasses provide the behaviour by overriding GoActionCore, whose base version does
            // nothing.
            GoActionCore();
        }

        // 根据标识获取子结点的运行值
        [Annotations.CanBeNull]
        public IMonRuntimeObject FindChild(MonObjectType type, MonIdBase id)
        {
            lock (_childNodeList)
            {
                var (index, node) = _childNodeList.BinarySearch(
                    new MonChildNodeInfo(type, id),
                    MonChildNodeComparer.Instance,
                    x => new MonChildNodeInfo(x.ObjectType, x.GetId(MonRuntimeStateType.Current)));
                // A negative index from the search means no child has this type and id.
                return index < 0 ? null : node.Value;
            }
        }

        public abstract bool IsRoot { get; }
    }
}
