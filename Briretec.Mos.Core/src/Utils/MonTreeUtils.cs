using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Walks of trees given by delegates: visiting every node, finding an ancestor, finding a node
    /// by its path and building the path to a node.
    /// </summary>
    public static class MonTreeUtils
    {
        /// <summary>
        /// Visits the start node and every node below it, depth first; children are read once per
        /// node, before any of them is visited, and a null set of children counts as none.
        /// </summary>
        public static void DepthFirstAction<T>(MonTreeTraversalOrder order, T start,
            Func<T, IEnumerable<T>> getChildren, Action<T> action)
        {
            DepthFirstAction(order, start, getChildren, action, null);
        }

        /// <summary>
        /// As DepthFirstAction, but a node for which skip returns true is left out together with
        /// everything below it; a null skip leaves nothing out.
        /// </summary>
        public static void DepthFirstAction<T>(MonTreeTraversalOrder order, T start,
            Func<T, IEnumerable<T>> getChildren, Action<T> action, Func<T, bool> skip)
        {
            if (start == null)
                throw new ArgumentNullException(nameof(start));
            if (getChildren == null)
                throw new ArgumentNullException(nameof(getChildren));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            Visit(order, start, getChildren, action, skip);
        }

        private static void Visit<T>(MonTreeTraversalOrder order, T node, Func<T, IEnumerable<T>> getChildren, Action<T> action, Func<T, bool> skip)
        {
            if (skip != null && skip(node))
                return;

            if (order == MonTreeTraversalOrder.PreOrder)
                action(node);

            var children = getChildren(node)?.ToArray() ?? Array.Empty<T>();
            foreach (var child in children)
            {
                if (child != null)
                    Visit(order, child, getChildren, action, skip);
            }

            if (order == MonTreeTraversalOrder.PostOrder)
                action(node);
        }

        /// <summary>
        /// The nearest of the start node and its ancestors that matches, or null when the walk up
        /// ends without a match.
        /// </summary>
        public static T FindParent<T>(T start, Func<T, T> getParent, Func<T, bool> predicate) where T : class
        {
            if (getParent == null)
                throw new ArgumentNullException(nameof(getParent));
            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));

            for (var node = start; node != null; node = getParent(node))
            {
                if (predicate(node))
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Follows the path from the start node, one point per level (an empty path gives the start
        /// node). When a point has no node, onMissing is told where the walk stopped, and the
        /// result is null, or an exception with throwIfMissing.
        /// </summary>
        public static TNode FindTreeItemByPath<TKey, TNode>(IList<TKey> path, TNode start,
            Func<TKey, TNode, TNode> findChild, Action<TKey, TNode> onMissing = null, bool throwIfMissing = false)
            where TNode : class
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            if (start == null)
                throw new ArgumentNullException(nameof(start));
            if (findChild == null)
                throw new ArgumentNullException(nameof(findChild));

            var node = start;
            foreach (var point in path)
            {
                var next = findChild(point, node);
                if (next == null)
                {
                    onMissing?.Invoke(point, node);

                    if (throwIfMissing)
                        throw new KeyNotFoundException($"No item '{point}' under '{node}'");

                    return null;
                }

                node = next;
            }

            return node;
        }

        /// <summary>
        /// The path from just below the stop node (the first ancestor for which isStop holds) down
        /// to the target, each node given by the selector; without such an ancestor the path
        /// starts at the topmost one.
        /// </summary>
        public static IList<TResult> GetTreeItemPath<TNode, TResult>(TNode target, Func<TNode, TNode> getParent,
            Func<TNode, bool> isStop, Func<TNode, TResult> selector)
            where TNode : class
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (getParent == null)
                throw new ArgumentNullException(nameof(getParent));
            if (isStop == null)
                throw new ArgumentNullException(nameof(isStop));
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));

            var result = new List<TResult>();
            for (var node = target; node != null && !isStop(node); node = getParent(node))
                result.Add(selector(node));

            result.Reverse();
            return result;
        }
    }
}
