using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Converters;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Contains helper functions on working with tag and expression paths.
    /// </summary>
    public static class MonPathUtils
    {
        /// <summary>
        /// The object path separator.
        /// </summary>
        public const string OBJECT_PATH_SEPARATOR = ".";

        /// <summary>
        /// The data source tags prefix.
        /// </summary>
        public const string DATA_SOURCE_TAGS_PREFIX = "t:";
        /// <summary>
        /// The data source expressions prefix.
        /// </summary>
        public const string DATA_SOURCE_EXPRESSIONS_PREFIX = "e:";

        /// <summary>
        /// Gets the path to the specified data source.
        /// </summary>
        /// <param name="target">The data source.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>
        /// The path to the objcet.
        /// </returns>
        /// <exception cref="System.ArgumentOutOfRangeException">target</exception>
        public static string GetDataSourceObviousPath(
            IMonTimeSeriesDataSource target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            // Only tags and expressions have a prefix that FindDataSource can parse back; any
            // other data source kind is rejected. Example: a tag B in group A gives "t:A.B".
            if (target is MonTag tag)
            {
                return DATA_SOURCE_TAGS_PREFIX + GetTagObviousPath(tag, separator);
            }

            if (target is MonExpression expression)
            {
                return DATA_SOURCE_EXPRESSIONS_PREFIX + GetExpressionObviousPath(expression, separator);
            }

            throw new ArgumentOutOfRangeException(nameof(target));
        }

        /// <summary>
        /// Gets the weak path to tag.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The weak path to tag.</returns>
        public static MonWeakPath GetWeakPathToTag(string path, string separator = OBJECT_PATH_SEPARATOR)
        {
            // Empty segments are kept, so a leading, trailing or doubled separator yields points
            // with empty ids, unlike the Transform methods that drop them. Every segment but the
            // last is typed as a group and the last as a tag, e.g. "A.B.C" gives TagsManager,
            // TagGroup A, TagGroup B, Tag C.
            var text = path.Split(separator);
            var points = text
                .Select((k, i) =>
                {
                    var id = new MonTextId(k);
                    if (i != text.Length - 1)
                    {
                        return new MonWeakPathPoint(id, MonObjectType.TagGroup);
                    }
                    return new MonWeakPathPoint(id, MonObjectType.Tag);
                })
                .ToList();

            // The manager point is put in front because lookups start from the context, which
            // needs the manager as its first hop.
            points.Insert(0, new MonWeakPathPoint(MonTagManager.TagsManagerId, MonObjectType.TagsManager));
            return new MonWeakPath(points);
        }

        /// <summary>
        /// Gets the weak path to expression.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The weak path to expression.</returns>
        public static MonWeakPath GetWeakPathToExpression(string path, string separator = OBJECT_PATH_SEPARATOR)
        {
            // Same rule as the tag variant: empty segments are kept, inner segments become
            // expression groups and the last becomes the expression, all under the script manager.
            var text = path.Split(separator);
            var points = text
                .Select((k, i) =>
                {
                    var id = new MonTextId(k);
                    if (i != text.Length - 1)
                    {
                        return new MonWeakPathPoint(id, MonObjectType.ExpressionGroup);
                    }
                    return new MonWeakPathPoint(id, MonObjectType.Expression);
                })
                .ToList();

            points.Insert(0, new MonWeakPathPoint(MonScriptManager.ScriptManagerId, MonObjectType.ScriptManager));
            return new MonWeakPath(points);
        }

        /// <summary>
        /// Finds the data source.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fullPath">The full path.</param>
        /// <param name="separator">The separator.</param>
        /// <returns></returns>
        public static IMonTimeSeriesDataSource FindDataSource(
            IMonContext context,
            string fullPath,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            if (String.IsNullOrWhiteSpace(fullPath))
            {
                return null;
            }

            MonWeakPath weakPath;

            // The prefix decides tree and point types; any other prefix, or none, gives null, not
            // an exception. The prefix is removed before splitting, so "t:A.B" is looked up as
            // group A, tag B.
            if (fullPath.StartsWith(DATA_SOURCE_TAGS_PREFIX))
            {
                weakPath = MonPathUtils.GetWeakPathToTag(
                    fullPath.Remove(0, DATA_SOURCE_TAGS_PREFIX.Length),
                    separator);
            }
            else if (fullPath.StartsWith(DATA_SOURCE_EXPRESSIONS_PREFIX))
            {
                weakPath = MonPathUtils.GetWeakPathToExpression(
                    fullPath.Remove(0, DATA_SOURCE_EXPRESSIONS_PREFIX.Length),
                    separator);
            }
            else
            {
                return null;
            }

            // The cast inside FindSimilarObject throws if the object found does not implement
            // IMonTimeSeriesDataSource.
            return MonPathUtils.FindSimilarObject<IMonTimeSeriesDataSource>(weakPath, context);
        }

        /// <summary>
        /// Gets the object path to object in form of a string (like "TestTag1.TestTagSub1.TestSubSub2")..
        /// </summary>
        /// <param name="target">The object.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The path in form of a string.</returns>
        public static string GetObjectObviousPath(
            IMonTrackingObject target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            // The walk stops at the context, which is left out, so the path begins with the
            // manager's id.
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath(
                    target,
                    o => o.GetParent(),
                    o => o is IMonContext,
                    o => o.GetId().ToString()));
        }

        /// <summary>
        /// Gets the path to object as a list of <see cref="MonWeakPathPoint"/>.
        /// </summary>
        /// <param name="target">The object.</param>
        /// <returns>The path to object.</returns>
        public static MonWeakPath GetObjectWeakPath([NotNull] this IMonTrackingObject target)
        {
            return new MonWeakPath(
                MonTreeUtils.GetTreeItemPath(
                    target,
                    o => o.GetParent(),
                    o => o is IMonContext,
                    o => new MonWeakPathPoint(o.GetId(), o.ObjectType)));
        }

        /// <summary>
        /// Gets the path to object.
        /// </summary>
        /// <param name="target">The object.</param>
        /// <returns></returns>
        public static MonStrongPath GetObjectPath([NotNull] this IMonTrackingObject target)
        {
            return new MonStrongPath(
                MonTreeUtils.GetTreeItemPath(
                    target,
                    o => o.GetParent(),
                    o => o is IMonContext,
                    o => new MonWeakPathPoint(o.GetId(), o.ObjectType)),
                target.Stamp);
        }

        /// <summary>
        /// Gets the path to the specified object until specified node.
        /// </summary>
        /// <param name="parent">The top parent.</param>
        /// <param name="target">The object.</param>
        /// <returns></returns>
        public static MonStrongPath GetObjectPathToParent([Annotations.NotNull] IMonTrackingObject parent, [NotNull] IMonTrackingObject target)
        {
            // Only parent is checked explicitly; target is passed straight on to the tree walk.
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            return new MonStrongPath(
                MonTreeUtils.GetTreeItemPath(
                    target,
                    o => o.GetParent(),
                    o => ReferenceEquals(parent, o),
                    o => new MonWeakPathPoint(o.GetId(), o.ObjectType)),
                target.Stamp);
        }

        /// <summary>
        /// Gets the tag group obvious path.
        /// </summary>
        /// <param name="target">The tag group.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The tag group path.</returns>
        public static string GetTagGroupObviousPath(
            MonTagGroup target, 
            string separator = OBJECT_PATH_SEPARATOR)
        {
            // The walk stops at the tag manager, so the path holds only group ids; each item below
            // it is assumed to be a MonTagGroup, otherwise the cast throws.
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTagGroup, string>(
                    target,
                    g => (g as MonTagGroup)?.Parent,
                    g => g is MonTagManager,
                    g => ((MonTagGroup)g).ID.Text));
        }

        /// <summary>
        /// Gets the expression group obvious path.
        /// </summary>
        /// <param name="target">The expression group.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The expression group path.</returns>
        public static string GetExpressionGroupObviousPath(
            MonExpressionGroup target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonExpressionGroup, string>(
                    target,
                    g => (g as MonExpressionGroup)?.Parent,
                    g => g is MonScriptManager,
                    g => ((MonExpressionGroup)g).ID.Text));
        }

        /// <summary>
        /// Gets the tag obvious path.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The tag group path.</returns>
        public static string GetTagObviousPath(
            MonTag tag,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTrackingObject, string>(
                    tag,
                    d => d?.GetParent(),
                    d => d is MonTagManager,
                    d => ((IMonUniqueObject<MonTextId>)d).ID.Text));
        }

        /// <summary>
        /// Gets the tag obvious path.
        /// </summary>
        /// <param name="weakPath">The weak path.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The tag group path.</returns>
        public static string GetTagObviousPath(
            MonWeakPath weakPath,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            // Assumes every point has a text id, and that the first point is the manager, which is
            // dropped. Example: TagsManager, A, B gives "A.B". An empty path throws on RemoveAt.
            var textParts = weakPath.Points.Select(p => ((MonTextId)p.Id).Text).ToList();
            textParts.RemoveAt(0);

            return string.Join(separator, textParts);
        }

        /// <summary>
        /// Gets the tag group obvious path.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="target">The tag group.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The relative tag group path.</returns>
        public static string GetTagGroupRelativePath(
            IMonTagGroup root,
            IMonTagGroup target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath(
                    target,
                    g => (g as MonTagGroup)?.Parent,
                    g => g == root,
                    g => ((MonTextId)g.GetId()).Text));
        }

        /// <summary>
        /// Gets the time series group obvious path.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="target">The time series group.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The relative time series group path.</returns>
        public static string GetTimeSeriesGroupRelativePath(
            IMonTimeSeriesGroup root,
            IMonTimeSeriesGroup target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath(
                    target,
                    g => (g as MonTimeSeriesGroup)?.Parent,
                    parent => ReferenceEquals(parent, root),
                    group => group.ID.Text));
        }

        /// <summary>
        /// Gets the expression group obvious path.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="target">The expression group.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The relative expression group path.</returns>
        public static string GetExpressionGroupRelativePath(
            IMonExpressionGroup root,
            IMonExpressionGroup target,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath(
                    target,
                    g => (g as MonExpressionGroup)?.Parent,
                    parent => ReferenceEquals(parent, root),
                    group => group.GetId().ToString()));
        }

        /// <summary>
        /// Gets the time series obvious path.
        /// </summary>
        /// <param name="series">The time series.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The time series path.</returns>
        public static string GetTimeSeriesObviousPath(
            MonTimeSeries series,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTrackingObject, string>(
                    series,
                    element => element?.GetParent(),
                    parent => parent is MonTimeSeriesManager,
                    group => ((IMonUniqueObject<MonTextId>)group).ID.Text));
        }

        /// <summary>
        /// Gets the device obvious path.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The device</returns>
        public static string GetDeviceObviousPath(IMonDeviceBase device, string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTrackingObject, string>(
                    device,
                    d => d?.GetParent(),
                    d => d is MonDeviceManager,
                    d => ((IMonUniqueObject<MonTextId>)d).ID.Text));
        }

        /// <summary>
        /// Gets the device obvious path.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The device path.</returns>
        public static string GetDeviceObviousPathWithoutGroup(IMonDeviceBase device, string separator = OBJECT_PATH_SEPARATOR)
        {
            // Stops at the first device group above the device, so nested groups are not part of
            // the result.
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTrackingObject, string>(
                    device,
                    d => d?.GetParent(),
                    d => d is IMonDeviceGroup,
                    d => ((IMonUniqueObject<MonTextId>)d).ID.Text));
        }

        /// <summary>
        /// Gets the device group name.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>The device group name. <see cref="String.Empty"/> if it is not found.</returns>
        public static string GetDeviceGroupObviousName(IMonDeviceBase device)
        {
            // The device manager is left out even if it implements the group interface; with no
            // group above the device the result is an empty string.
            var group = (IMonDeviceGroup)
                MonTreeUtils.FindParent<IMonTrackingObject>(device, 
                    n => n.GetParent(),
                    n => !(n is MonDeviceManager) && n is IMonDeviceGroup);

            return group?.ID.Text ?? string.Empty;
        }

        /// <summary>
        /// Gets the obvious expression path.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The expression path.</returns>
        public static string GetExpressionObviousPath(
            MonExpression expression,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            return String.Join(
                separator,
                MonTreeUtils.GetTreeItemPath<IMonTrackingObject, string>(
                    expression,
                    element => element?.GetParent(),
                    parent => parent is MonScriptManager,
                    group => ((IMonUniqueObject<MonTextId>)group).ID.Text));
        }

        /// <summary>
        /// Extracts the group and object id from the given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="groupPath">The found group path. Null or empty string when there is no group.</param>
        /// <param name="id">The found id.</param>
        /// <param name="separator">The separator.</param>
        public static void ExtractGroupAndId(
            string path,
            out string groupPath,
            out string id,
            string separator = OBJECT_PATH_SEPARATOR)
        {
            // Empty segments are dropped, so "A..B." gives group "A" and id "B". An empty or
            // separator-only path yields no parts and throws IndexOutOfRangeException at parts[0].
            string[] parts = path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 1)
            {
                groupPath = String.Empty;
                id = parts[0];
            }
            else
            {
                id = parts[parts.Length - 1];
                // The group path is rebuilt from the cleaned parts, so it never has doubled or
                // trailing separators.
                groupPath = String.Join(
                    separator,
                    parts,
                    0,
                    parts.Length - 1);
            }
        }

        /// <summary>
        /// Finds the exact object on the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="start">The start node.</param>
        /// <returns>
        /// The object at path. Returns <c>null</c> when a node could not be found or a stamp is invalid
        /// on the path.
        /// </returns>
        [CanBeNull]
        public static IMonTrackingObject FindIdenticalObject([NotNull] MonStrongPath path, [NotNull] IMonTrackingObject start)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (start == null)
            {
                throw new ArgumentNullException(nameof(start));
            }

            var node = FindSimilarObject<IMonTrackingObject>(path.Points, start);

            // Strong lookup is the weak lookup plus a stamp match on the final node only.
            // Intermediate nodes are matched by id and type alone, so a parent replaced by another
            // object with the same id still leads to a hit if the target keeps its stamp. A
            // missing node gives null, and null never equals a stamp here.
            return path.Stamp == node?.Stamp ? node: null;
        }

        /// <summary>
        /// Three-state answer from FastChildSearch: undefined (no typed lookup available), defined
        /// with a node, or defined with null (lookup available, child absent). A plain nullable
        /// reference could not tell the first and last apart.
        /// </summary>
        private class MonFastSearchResult
        {
            private MonFastSearchResult()
            {
                this.IsDefined = false;
            }

            public MonFastSearchResult([CanBeNull] IMonTrackingObject nextNode)
            {
                this.IsDefined = true;
                this.NextNode = nextNode;
            }

            public static readonly MonFastSearchResult Undefined = new MonFastSearchResult();

            public bool IsDefined { get; }

            [CanBeNull]
            public IMonTrackingObject NextNode { get; }
        }

        /// <summary>
        /// Chooses a typed id lookup from the type of the next path point and the collection
        /// interface the current node implements. A node implementing none of these can still offer
        /// IMonProvideFastSearch. The id cast in each case assumes the point's id class matches its
        /// object type; a mismatch throws InvalidCastException.
        /// </summary>
        private static MonFastSearchResult FastChildSearch(IMonTrackingObject node, MonWeakPathPoint nextPoint)
        {
            switch (nextPoint.Type)
            {
                case MonObjectType.User:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonUser>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.Role:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonRole>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.UserRole:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonStampId, MonUserRole>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonStampId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.TagGroup:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.Tag:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonTag>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.ValueConverter:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonSingleId, IMonValueConverter>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonSingleId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.DeviceGroup:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                // Devices can sit under a group (primary devices) or under another device
                // (sub-devices), so both collection kinds are tried in that order under the single
                // Device type.
                case MonObjectType.Device:
                {
                    if (node is IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice> primaryDevice)
                    {
                        return new MonFastSearchResult(primaryDevice.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    if (node is IMonHierarchicalNodeInternal<MonTextId, IMonSubDevice> subDevice)
                    {
                        return new MonFastSearchResult(subDevice.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.DataAddress:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonSingleId, IMonDataAddressBase>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonSingleId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.Certificate:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonThumbprintId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.TimeSeries:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.TimeSeriesGroup:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.StoreProvider:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonStoreProvider>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.StoreAddress:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonSingleId, IMonStoreAddress>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonSingleId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.Module:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonModule>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.ExpressionGroup:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.Expression:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, MonExpression>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.IncludedModule:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonStampId, MonLinkedModule>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonStampId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.ClientRight:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonStampId, MonLocalClientAccessInfo>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonStampId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.ExpressionTrigger:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonExpressionTrigger>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.OpcUaAlias:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonNumericId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.MonMethodInputArgument:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonMethodInputArgument>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                case MonObjectType.MonMethodOutputArgument:
                {
                    var hierarchicalNode = node as IMonHierarchicalNodeInternal<MonTextId, IMonMethodOutputArgument>;
                    if (hierarchicalNode != null)
                    {
                        return new MonFastSearchResult(hierarchicalNode.Collection?.GetItemById((MonTextId)nextPoint.Id));
                    }

                    break;
                }

                // Manager points are resolved only from the context, since each manager is a fixed
                // property of it; below any other node these types fall through to the generic
                // fast search.
                case MonObjectType.TagsManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.TagManager);
                    }

                    break;
                }

                case MonObjectType.DeviceManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.DeviceManager);
                    }

                    break;
                }

                case MonObjectType.TimeSeriesManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.TimeSeriesManager);
                    }

                    break;
                }

                case MonObjectType.StoreManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.StoreManager);
                    }

                    break;
                }

                case MonObjectType.ScriptManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.ScriptManager);
                    }

                    break;
                }

                case MonObjectType.OpcUaManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.OpcUaManager);
                    }

                    break;
                }

                case MonObjectType.ServerManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.ServerManager);
                    }

                    break;
                }

                case MonObjectType.SecurityManager:
                {
                    var context = node as IMonContext;
                    if (context != null)
                    {
                        return new MonFastSearchResult(context.SecurityManager);
                    }

                    break;
                }
            }

            // Generic fallback for nodes that resolve children themselves; its result, including
            // null, counts as defined.
            var fastSearch = node as IMonProvideFastSearch;

            if (fastSearch != null)
            {
                return new MonFastSearchResult(fastSearch.FastSearch(nextPoint));
            }

            return MonFastSearchResult.Undefined;
        }

        private static IMonTrackingObject FindSimilarObjectDlg(MonWeakPathPoint nextPoint, IMonTrackingObject node)
        {
            // The typed lookup is tried first. An Undefined result means the node cannot answer
            // for this point type at all, which is different from a defined result holding null
            // for "no such child". Only the first case falls back to the linear scan below.
            MonFastSearchResult result = FastChildSearch(node, nextPoint);

            // A defined null result is returned as-is, so a node that supports typed lookup but
            // lacks the child is never scanned a second time.
            if (result.IsDefined)
            {
                return result.NextNode;
            }

            // The linear scan compares id and object type together, so a child with the right id
            // but another type is not matched.
            return node.GetChildItems().FirstOrDefault(x => new MonWeakPathPoint(x.GetId(), x.ObjectType) == nextPoint);
        }

        /// <summary>
        /// Finds the identical object or its copy at the specified path.
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        /// <param name="points">The weak path.</param>
        /// <param name="start">The start node.</param>
        /// <returns>
        /// The object at path. Returns <c>null</c> when a node could not be found on the path.
        /// </returns>
        [Annotations.CanBeNull]
        public static T FindSimilarObject<T>([NotNull] IList<MonWeakPathPoint> points, [NotNull] IMonTrackingObject start) 
            where T: IMonTrackingObject
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            if (start == null)
            {
                throw new ArgumentNullException(nameof(start));
            }

            return (T)MonTreeUtils.FindTreeItemByPath<MonWeakPathPoint, IMonTrackingObject>(
                points,
                start,
                FindSimilarObjectDlg);
        }

        /// <summary>
        /// Finds the identical object or its copy at the specified path.
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        /// <param name="path">The weak path.</param>
        /// <param name="start">The start node.</param>
        /// <returns>
        /// The object at path. Returns <c>null</c> when a node could not be found on the path.
        /// </returns>
        [Annotations.CanBeNull]
        public static T FindSimilarObject<T>([NotNull] MonWeakPath path, [NotNull] IMonTrackingObject start)
            where T : IMonTrackingObject
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (start == null)
            {
                throw new ArgumentNullException(nameof(start));
            }

            return FindSimilarObject<T>(path.Points, start);
        }

        /// <summary>
        /// Gets the user path.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>The path to user.</returns>
        public static MonWeakPath GetUserWeakPath(string userName)
        {
            return new MonWeakPath(
                new MonWeakPathPoint(MonSecurityManager.SecurityManagerId, MonObjectType.SecurityManager),
                new MonWeakPathPoint(new MonTextId(userName), MonObjectType.User));
        }

        /// <summary>
        /// Gets the opc ua manager weak path.
        /// </summary>
        /// <returns></returns>
        public static MonWeakPath GetOpcUaManagerWeakPath()
        {
            return new MonWeakPath(new MonWeakPathPoint(MonOpcUaManager.OpcUaManagerId, MonObjectType.OpcUaManager));
        }

        /// <summary>
        /// Recreates the object from other object with the same identifier on the specified strong path.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <typeparam name="TID">The type of object identifier.</typeparam>
        /// <param name="owner">The new object owner.</param>
        /// <param name="ids">The object identifiers.</param>
        /// <param name="paths">
        /// The path to the tag object on behalf of base context.
        /// </param>
        /// <param name="context">The base context.</param>
        /// <param name="settings">The prototype settings.</param>
        /// <returns>
        /// The objects list.
        /// </returns>
        /// <exception cref="System.ArgumentException">The length of the specified identifiers (parameter "ids") and paths (parameter "paths") arrays is not same.</exception>
        /// <exception cref="System.InvalidOperationException">The object on the specified path does not exist.</exception>
        public static T[] Recreate<T, TID>(
            this IMonTrackingObject owner,
            IList<TID> ids,
            IList<MonStrongPath> paths,
            IMonContext context,
            [NotNull] MonPrototypeSettings settings) 
            where T : IMonUniqueObject<TID>
            where TID : MonIdBase
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if (paths == null)
            {
                throw new ArgumentNullException(nameof(paths));
            }

            if (ids.Count != paths.Count)
            {
                throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);
            }
            
            // Result order follows ids and paths index by index: the copy of the object at
            // paths[i] gets ids[i].
            var list = new T[ids.Count];
            for (var i = 0; i < ids.Count; i++)
            {
                var id = ids[i];
                var path = paths[i];

                // Each path is resolved with its stamp, so a source object that has been replaced
                // in the meantime makes the whole call throw, not skip.
                var item = FindIdenticalObject(path, context);

                if (item != null)
                {
                    var newTag = (T)((IMonObjectPrototypeInternal)item.GetPrototype(settings))
                        .Recreate(owner, id, MonInstanceOptions.AsCopy());
                    list[i] = newTag;
                }
                else
                {
                    throw new InvalidOperationException($"The object on the specified path does not exist ({path.AsText()})");
                }
            } 

            return list;
        }

        /// <summary>
        /// Recreates the span of objects.
        /// </summary>
        /// <typeparam name="T">The object type.</typeparam>
        /// <typeparam name="TID">The type of the identifier.</typeparam>
        /// <param name="dest">The destination node.</param>
        /// <param name="construct">The construct.</param>
        /// <param name="ids">The identifiers.</param>
        /// <param name="sourcePath">The path to source parent node.</param>
        /// <param name="index">The index of the identifiers span.</param>
        /// <param name="count">The identifiers count in the span.</param>
        /// <param name="checker">The stamp checker watching all initial objects specified in the argument <c>ids</c>.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// The array of recreated objects.
        /// </returns>
        /// <exception cref="InvalidOperationException">Could not find the source parent on the path</exception>
        public static T[] RecreateSpan<T, TID>(
            this IMonSummaryTrackingObject dest,
            [Annotations.CanBeNull] Func<IMonContext, TID, MonInstanceOptions, T> construct,
            IList<TID> ids,
            [Annotations.NotNull] MonStrongPath sourcePath, 
            int index, 
            int count,
            MonObjectStamp checker,
            [NotNull] MonPrototypeSettings settings)
            where T : IMonUniqueObject<TID>, IMonTrackingObject
            where TID : MonIdBase
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if (sourcePath == null)
            {
                throw new ArgumentNullException(nameof(sourcePath));
            }

            // The ids list must describe exactly the span being copied: ids[i] becomes the
            // identifier of the copy of the source item at position index + i. Example: index 4,
            // count 3, ids {a, b, c} copies source items 4, 5 and 6 as a, b and c.
            if (ids.Count != count)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            // The source parent is resolved by strong path, so a parent whose stamp has changed
            // since the path was taken counts as not found and raises the exception below.
            var sourceParent = FindIdenticalObject(sourcePath, dest.Context);

            if (sourceParent == null)
            {
                throw new InvalidOperationException(
                    "Could not find the source parent on the path - " + sourcePath.AsText());
            }

            // The cast assumes the source parent is a hierarchical node keyed by TID and holding
            // T; a parent of any other shape throws InvalidCastException here, not a null result.
            var collection = ((IMonHierarchicalNodeInternal<TID, T>)sourceParent).Collection;
            
            // The concurrency check on the source span runs before any copy is made, so a span
            // that fails it creates nothing in the destination.
            if (collection.GetOwner().ShouldConcurrentAccessCheck())
            {
                collection.ThrowOrCheckConcurrency(index, count, checker);
            }
            
            var result = new T[count];
            
            if (construct == null)
            {
                for (int i = 0;
                    i < ids.Count;
                    i++)
                {
                    var id = ids[i];
                  
                    // Source items are taken by position, not by id, so the span must still line
                    // up with the collection order checked above.
                    var sourceItem = collection.GetItemByIndex(index + i);
                    var newTag = (T)((IMonObjectPrototypeInternal)sourceItem.GetPrototype(settings))
                        .Recreate(dest, id, MonInstanceOptions.AsCopy());

                    result[i] = newTag;
                }
            }
            else
            {
                for (int i = 0; i < result.Length; i++)
                {
                    var id = ids[i];

                    result[i] = construct(dest.Context, id, MonInstanceOptions.AsCopy());
                }

                ((IMonHierarchicalNodeInternal<TID, T>)dest).Collection.AddItems(result);

                for (int i = 0; i < ids.Count; i++)
                {
                    var sourceItem = collection.GetItemByIndex(index + i);
                    ((IMonObjectPrototypeInternal)sourceItem.GetPrototype(settings)).FillObject(result[i], MonInstanceOptions.AsCopy());
                }
            }

            return result;
        }

        /// <summary>
        /// Recreates the user.
        /// </summary>
        /// <param name="owner">The security manager.</param>
        /// <param name="ids">The identifiers.</param>
        /// <param name="paths">The paths to tag objects on behalf of base context.</param>
        /// <param name="context">The base context to create the copy from.</param>
        /// <param name="settings">The prototype settings.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// ids - null
        /// or
        /// paths - null
        /// </exception>
        /// <exception cref="ArgumentException">The length of the specified identifiers (parameter "ids") and paths (parameter "paths") arrays is not same.</exception>
        public static MonUser[] RecreateUser(
            MonSecurityManager owner,
            MonTextId[] ids,
            MonStrongPath[] paths,
            IMonContext context,
            [NotNull] MonPrototypeSettings settings)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if (paths == null)
            {
                throw new ArgumentNullException(nameof(paths));
            }

            if (ids.Length != paths.Length)
            {
                throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);
            }

            var list = new List<MonUser>();
            for (var i = 0; i < ids.Length; i++)
            {
                var id = ids[i];
                var path = paths[i];

                var item = FindIdenticalObject(path, context);

                // Unlike Recreate, a path that no longer resolves is skipped silently. The result
                // can then be shorter than ids, and positions no longer line up with the input.
                if (item != null)
                {
                    var newTag = (MonUser)((IMonObjectPrototypeInternal)item.GetPrototype(settings))
                        .Recreate(owner, id, MonInstanceOptions.AsCopy());

                    // Password hash and salt are copied over after recreation, so the copy keeps
                    // the source credentials whatever the prototype carries.
                    var user = (MonUser)item;
                    newTag.SetHashAndSalt(user.PasswordHash, user.Salt);

                    list.Add(newTag);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Transforms the string path to tag path.
        /// </summary>
        /// <param name="path">The string path.</param>
        /// <param name="absolute">if set to <c>true</c> [absolute].</param>
        /// <returns>The weak path to tag.</returns>
        public static MonWeakPath TransformToTagPath(this string path, bool absolute = true)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(nameof(path));
            }

            // Always splits on the default separator, and drops empty segments.
            var parts = path.Split(new[] { OBJECT_PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<MonWeakPathPoint>(parts.Length + 1);

            if (absolute)
            {
                result.Add(new MonWeakPathPoint(MonTagManager.TagsManagerId, MonObjectType.TagsManager));
            }

            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                var id = new MonTextId(part);

                if (i == parts.Length - 1)
                {
                    result.Add(new MonWeakPathPoint(id, MonObjectType.Tag));
                }
                else
                {
                    result.Add(new MonWeakPathPoint(id, MonObjectType.TagGroup));
                }
            }

            // With absolute set, a path with no segments left (such as "...") would hold only the
            // manager point and is rejected. In relative mode an empty result is allowed.
            if (absolute && result.Count == 1)
            {
                throw new ArgumentException(nameof(path));
            }

            return new MonWeakPath(result);
        }

        /// <summary>
        /// Transforms the string path to tag group path.
        /// </summary>
        /// <param name="path">The string path.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">path</exception>
        public static MonWeakPath TransformToTagGroupPath(this string path)
        {
            // Null or empty gives the tag manager path alone, which means the root group, with no
            // exception.
            if (path == null)
            {
                path = String.Empty;
            }

            var parts = path.Split(new[] { OBJECT_PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<MonWeakPathPoint>()
                { new MonWeakPathPoint(MonTagManager.TagsManagerId, MonObjectType.TagsManager) };

            foreach (var part in parts)
            {
                var id = new MonTextId(part);
                result.Add(new MonWeakPathPoint(id, MonObjectType.TagGroup));
            }
            return new MonWeakPath(result);
        }

        /// <summary>
        /// Transforms the string path to expression path.
        /// </summary>
        /// <param name="path">The string path.</param>
        /// <returns></returns>
        public static MonWeakPath TransformToExpressionPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(nameof(path));
            }

            var parts = path.Split(new[] { OBJECT_PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<MonWeakPathPoint>()
                { new MonWeakPathPoint(MonScriptManager.ScriptManagerId, MonObjectType.ScriptManager) };

            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                var id = new MonTextId(part);

                if (i == parts.Length - 1)
                {
                    result.Add(new MonWeakPathPoint(id, MonObjectType.Expression));
                }
                else
                {
                    result.Add(new MonWeakPathPoint(id, MonObjectType.ExpressionGroup));
                }
            }

            // A path of only separators leaves just the manager point and is rejected.
            if (result.Count == 1)
            {
                throw new ArgumentException(nameof(path));
            }

            return new MonWeakPath(result);
        }

        /// <summary>
        /// Transforms the string path to device path.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="path">The string path.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">path</exception>
        public static MonWeakPath TransformToDevicePath(string groupName, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException(nameof(path));
            }

            var parts = path.Split(new[] { OBJECT_PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<MonWeakPathPoint>()
                                   { new MonWeakPathPoint(MonDeviceManager.DeviceManagerId, MonObjectType.DeviceManager) };

            // A blank group name leaves the group point out, so the devices are looked up directly
            // under the device manager. Every segment is typed as a device, so nested segments are
            // taken as sub-devices.
            if (!string.IsNullOrWhiteSpace(groupName))
            {
                result.Add(new MonWeakPathPoint(new MonTextId(groupName), MonObjectType.DeviceGroup));
            }

            foreach (var part in parts)
            {
                var id = new MonTextId(part);

                result.Add(new MonWeakPathPoint(id, MonObjectType.Device));
            }

            return new MonWeakPath(result);
        }

        /// <summary>
        /// Finds the device.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="path">The path.</param>
        /// <param name="separator">The separator.</param>
        /// <returns></returns>
        public static IMonDeviceBase FindDevice(IMonContext context, string path, string separator = OBJECT_PATH_SEPARATOR)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            // Unlike the Transform methods, empty segments are kept, so "A..B" produces an empty
            // id that must itself be found.
            var pathParts = path.Split(separator);

            // Each text segment is resolved against device groups first, then primary devices,
            // then sub-devices of the current node, with the first non-null hit winning. So where
            // a group and a device share an id under one node, the group is taken.
            var device = MonTreeUtils.FindTreeItemByPath<string, IMonTrackingObject>(
                pathParts,
                context.DeviceManager,
                (point, node) =>
                {
                    var id = new MonTextId(point);
                    if (node is IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup> groupNode)
                    {
                        var newNode = groupNode.Collection?.GetItemById(id);
                        if (newNode != null)
                        {
                            return newNode;
                        }
                    }

                        if (node is IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice> primaryNode)
                        {
                            var newNode = primaryNode.Collection?.GetItemById(id);
                            if (newNode != null)
                            {
                                return newNode;
                            }
                        }

                        if (node is IMonHierarchicalNodeInternal<MonTextId, IMonSubDevice> subNode)
                        {
                            var newNode = subNode.Collection?.GetItemById(id);
                            if (newNode != null)
                            {
                                return newNode;
                            }
                        }

                        return null;
                });

            return device as IMonDeviceBase;
        }

        /// <summary>
        /// Returns the last segment id.
        /// </summary>
        /// <param name="this"></param>
        /// <returns></returns>
        public static MonIdBase LastId(this IMonObjectPath @this)
        {
            return @this.Points.Last().Id;
        }

        /// <summary>
        /// Removes the last.
        /// </summary>
        /// <param name="this"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">The path contains only one hop, thus it has no behind path.</exception>
        public static MonWeakPath RemoveLast(this IMonObjectPath @this)
        {
            // A path must keep at least one point, so one-point and empty paths throw here.
            if (@this.Points.Count > 1)
            {
                var array = new MonWeakPathPoint[@this.Points.Count - 1];

                for (var i = 0; i < @this.Points.Count - 1; i++)
                {
                    array[i] = @this.Points[i];
                }

                return new MonWeakPath(array);
            }

            throw new InvalidOperationException(Resources.Error_MonObjectPath_PathContainsOneHop);
        }

        /// <summary>
        /// Concats the right path to this path.
        /// </summary>
        /// <param name="this">The left path.</param>
        /// <param name="right">The right path.</param>
        /// <returns></returns>
        public static MonWeakPath Concat(this MonWeakPath @this, IList<MonWeakPathPoint> right)
        {
            // No separator check or deduplication; the right points are simply appended in order.
            var items = new List<MonWeakPathPoint>(@this.Points.Count + right.Count);
            items.AddRange(@this.Points);
            items.AddRange(right);

            return new MonWeakPath(items);
        }

        /// <summary>
        /// Determines whether object path is a subpath of another object path.
        /// </summary>
        /// <param name="this"></param>
        /// <param name="path"></param>
        /// <returns>
        ///   <c>true</c> if [is sub path of] [the specified path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSubPathOf(this IMonObjectPath @this, IMonObjectPath path)
        {
            // Prefix test: true when path's points form the start of this path, including when
            // both are equal. Example: A.B.C is a subpath of A.B, but A.B is not a subpath of
            // A.B.C.
            var orgPath = @this.Points;
            var checkPath = path.Points;

            if (orgPath.Count < checkPath.Count)
            {
                return false;
            }

            bool result = true;
            for (int i = 0; i < checkPath.Count; i++)
            {
                if (orgPath[i] != checkPath[i])
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the or gets tree node by specific path.
        /// </summary>
        /// <typeparam name="TID">The type of node identifier.</typeparam>
        /// <typeparam name="TNode">The type of node.</typeparam>
        /// <param name="start">The start node.</param>
        /// <param name="path">The path.</param>
        /// <param name="createNode">Creates the node.</param>
        /// <returns></returns>
        public static TNode CreateOrGetNode<TID, TNode>(
            this TNode start,
            IEnumerable<TID> path,
            Func<TID, TNode, TNode> createNode)
             where TID: MonIdBase
             where TNode : IMonHierarchicalNode<TNode>, IMonUniqueObject<TID>
        {
            // Walks down one id at a time, creating each missing child through createNode and
            // continuing from what it returns. An empty path returns start, and existing groups
            // are reused, not duplicated.
            var node = (IMonHierarchicalNodeInternal<TID, TNode>)start;

            foreach (var id in path)
            {
                var childNode = (IMonHierarchicalNodeInternal<TID, TNode>)node.Collection.GetItemById(id);
                if (childNode == null)
                {
                    // The node returned by createNode must itself be a hierarchical node keyed by
                    // TID, otherwise the next step's cast throws.
                    node = (IMonHierarchicalNodeInternal<TID, TNode>)createNode(id, (TNode)node);
                }
                else
                {
                    node = childNode;
                }
            }

            return (TNode)node;
        }

        /// <summary>
        /// Creates or gets tag group on the specified path.
        /// </summary>
        /// <param name="start">The start group.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static IMonTagGroup CreateOrGetTagGroup(this IMonTagGroup start, IEnumerable<MonTextId> path)
        {
            return start.CreateOrGetNode(path, (id, node) => node.CreateGroup(id));
        }

        /// <summary>
        /// Creates the or gets time series group.
        /// </summary>
        /// <param name="start">The start group.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static IMonTimeSeriesGroup CreateOrGetTimeSeriesGroup(this IMonTimeSeriesGroup start, IEnumerable<MonTextId> path)
        {
            return start.CreateOrGetNode(path, (id, node) => node.CreateGroup(id));
        }

        /// <summary>
        /// Creates the or gets expression group.
        /// </summary>
        /// <param name="start">The start group.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static IMonExpressionGroup CreateOrGetExpressionGroup(
            this IMonExpressionGroup start,
            IEnumerable<MonTextId> path)
        {
            return start.CreateOrGetNode(path, (id, node) => node.CreateGroup(id));
        }
    }
}
