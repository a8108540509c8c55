/*
 * Acts as the root of a time series tree: it owns one collection of groups and one collection of
 * time series, both built from the object tree info in FillCore, and offers create, delete, clear,
 * copy, move, group action, CSV and import operations over them. Most public methods check their
 * arguments and read the current ids, stamps or concurrency checks. They then call a private
 * counterpart carrying the permission and caller-access attributes, which hands the work to a
 * collection or a shared helper. Changes in either collection arrive through one handler and are
 * raised again as two separate typed events. The create methods, and the Groups and TimeSeries
 * getters, use the collections without a null check, so they need FillCore to have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries{
/// <summary>
/// Implements the group-internal interface, so the move and recreate helpers can treat the manager
/// like a group that contains both subgroups and series.
/// </summary>
public sealed class MonTimeSeriesManager : MonManagerBase<MonRuntimeTimeSeriesManager, MonManagerPrototype<MonTimeSeriesManager>>,
		IMonTimeSeriesGroupInternal{

	/// <summary>
	/// Every instance passes this same identifier to the base constructor as its object id.
	/// </summary>
	public static readonly MonTextId TimeSeriesManagerId = new MonTextId("TimeSeriesManager");

	/// <summary>
	/// The context holds one such manager, always under TimeSeriesManagerId.
	/// </summary>
	internal MonTimeSeriesManager([NotNull] IMonContext context, MonInstanceOptions options)
	    : base(context, TimeSeriesManagerId, options)
	{
	}

#region children	
	
	/// <summary>
	/// Null until FillCore runs. Together with the field below, it is listed by FillChildItems and
	/// matched by reference in ChildItemsChangedCoreHandler.
	/// </summary>
	private MonTimeSeriesGroupCollection _groupCollection;
	private MonTimeSeriesCollection _timeSeriesCollection;

#endregion								
	
#region  Hierarchy
	
	/// <summary>
	/// Adds the base children first, then all groups, then all series. The null checks let this run
	/// before FillCore has created the collections.
	/// </summary>
	protected override void FillChildItems(List<IMonTrackingObject> items){
		base.FillChildItems(items);
		
		if (_groupCollection != null){
			items.AddRange(_groupCollection);
		}
		if (_timeSeriesCollection != null){
			items.AddRange(_timeSeriesCollection);
		}
	}

	/// <summary>
	/// Routes by the reference identity of the sender. The argument cast assumes each collection
	/// raises args typed with its own element type. A change from any other sender throws
	/// ArgumentException.
	/// </summary>
	protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e){
		if (ReferenceEquals(sender, _groupCollection)){
			RaiseGroupChanged((IMonCollectionChangedArgs<IMonTimeSeriesGroup>) e);
		}else if (ReferenceEquals(sender, _timeSeriesCollection)){
			RaiseTimeSeriesChanged((IMonCollectionChangedArgs<MonTimeSeries>) e);
		}else{
			throw new ArgumentException("e");
		}
	}
	
#endregion

/// <summary>
/// Builds a new prototype around this manager, keeping only the Mode from the given settings.
/// </summary>
public override MonManagerPrototype<MonTimeSeriesManager> GetKnownPrototype(MonPrototypeSettings settings){
	return new MonManagerPrototype<MonTimeSeriesManager>(this, settings.Mode);
}

	
#region Constructors
	
	/// <summary>
	/// Copies the slot number and creates fresh group and series collections from the tree. A
	/// second call replaces both collections rather than merging into them.
	/// </summary>
	protected override void FillCore(IMonObjectTreeInfo objectTree){
		SlotNumber = objectTree.TimeSeries.SlotNumber;
		_groupCollection = new MonTimeSeriesGroupCollection(this, objectTree.TimeSeries.Groups);
		_timeSeriesCollection = new MonTimeSeriesCollection(this, objectTree.TimeSeries.TimeSeries);
	}

#endregion

#region  Cross agregation	
	/// <summary>
	/// Returns a new runtime wrapper around this manager on every call.
	/// </summary>
	protected override MonRuntimeTimeSeriesManager GetRuntimeInstanceImpl(){
		return new MonRuntimeTimeSeriesManager(this);
	}

	/// <summary>
	/// The manager does not take part in path change notification, so any call throws.
	/// </summary>
	void IMonPathObserver.PathChanged(bool updateSignal){
		throw new NotSupportedException();
	}

#endregion

#region  Children get/set

#region Time series 

	/// <summary>
	/// Private backing event. Outside code can subscribe only through the explicit interface event
	/// below.
	/// </summary>
	private event EventHandler<IMonCollectionChangedArgs<MonTimeSeries>> TimeSeriesChanged;

	private void RaiseTimeSeriesChanged(IMonCollectionChangedArgs<MonTimeSeries> e){
		TimeSeriesChanged?.Invoke(this, e);
	}

	/// <summary>
	/// The explicit implementation lets the series and group ChildItemsChanged events exist side by
	/// side, even though they differ only in element type.
	/// </summary>
	event EventHandler<IMonCollectionChangedArgs<MonTimeSeries>> IMonHierarchicalNode<MonTimeSeries>.ChildItemsChanged{
		add{
			TimeSeriesChanged += value;
		}

		remove{
			TimeSeriesChanged -= value;
		}
	}

	IMonObjectCollection<MonTextId, MonTimeSeries> IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>.Collection{
		get{
			return _timeSeriesCollection;
		}
	}
	
	private event EventHandler<IMonCollectionChangedArgs<IMonTimeSeriesGroup>> GroupsChanged;

	private void RaiseGroupChanged(IMonCollectionChangedArgs<IMonTimeSeriesGroup> e){
		GroupsChanged?.Invoke(this, e);
	}

	event EventHandler<IMonCollectionChangedArgs<IMonTimeSeriesGroup>> IMonHierarchicalNode<IMonTimeSeriesGroup>.ChildItemsChanged{
		add{
			GroupsChanged += value;
		}

		remove{
			GroupsChanged -= value;
		}
	}

	IMonObjectCollection<MonTextId, IMonTimeSeriesGroup> IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>.Collection{
		get{
			return _groupCollection;
		}
	}

#endregion

#region Groups

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Create group")]
	public MonTimeSeriesGroup CreateGroup(MonTextId groupId){
		// The cast reaches the explicit interface method. AsNew marks the group as newly created
		// rather than loaded.
		return ((IMonTimeSeriesGroupInternal) this).CreateGroupInternal(groupId, MonInstanceOptions.AsNew());
	}

	/// <summary>
	/// Builds the group in the manager's context before adding it. Any duplicate handling comes
	/// from the collection's AddItem.
	/// </summary>
	MonTimeSeriesGroup IMonTimeSeriesGroupInternal.CreateGroupInternal(MonTextId groupId, MonInstanceOptions options){
		MonTimeSeriesGroup timeSeriesGroup = new MonTimeSeriesGroup(Context, groupId, options);
		_groupCollection.AddItem(timeSeriesGroup);
		return timeSeriesGroup;
	}

	public void DeleteGroup(IMonTimeSeriesGroup group){
		if (group == null){
			throw new ArgumentNullException(nameof(group));
		}

		// Passes single-element id and stamp arrays, so the stamp travels with the id to
		// RemoveItems.
		DeleteGroups(new[]{group.ID}, new[]{group.Stamp});
	}

	[MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Delete group(s)")]
	private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps){
		// The null-conditional call makes this a no-op if FillCore has not run.
		_groupCollection?.RemoveItems(ids, stamps);
	}

	public void DeleteGroups(IList<IMonTimeSeriesGroup> groups){
		if (groups == null){
			throw new ArgumentNullException(nameof(groups));
		}

		// Ids and stamps are paired by position. A null element in the list throws inside the
		// lambda.
		MonTextId[] ids = groups.Select(x => x.ID).ToArray();
		MonObjectStamp[] stamps = groups.Select(x => x.Stamp).ToArray();

		DeleteGroups(ids, stamps);
	}

	[MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Clear groups")]
	private void ClearGroupsPrivate(MonConcurrencyCheck check){
		MonCollectionUtils.ClearUtils(_groupCollection, check);
	}

	public void ClearGroups(){
		// Does nothing when the collection is null or empty. Otherwise the collection's latest
		// concurrency check is read here and handed to ClearUtils.
		if ((_groupCollection?.Count ?? 0) > 0){
			ClearGroupsPrivate(_groupCollection.GetLastConcurrencyCheck());
		}
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Copy group")]
	public MonTimeSeriesGroup CopyGroup(MonTextId newId, MonStrongPath path){
		// Uses the batch Recreate with a deep copy and one-element arrays, then returns the only
		// result.
		return this.Recreate<MonTimeSeriesGroup, MonTextId>(new[]{newId}, new[]{path}, this.Context, MonPrototypeSettings.Deep)[0];
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Copy group(s)")]
	public MonTimeSeriesGroup[] CopyGroups(IList<MonTextId> groupIds, IList<MonStrongPath> paths){
		return this.Recreate<MonTimeSeriesGroup, MonTextId>(groupIds, paths, this.Context, MonPrototypeSettings.Deep);
	}

	[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess(IsAllowed = true)]
	[DisplayName("Move time series group")]
	private void MoveGroup([NotNull] MonStrongPath srcPath){
		// The manager is passed as the target, so the object at srcPath ends up in this manager's
		// collection.
		MonMosUtils.MoveObjectHelper<MonTextId, IMonTimeSeriesGroup, IMonTimeSeriesGroupInternal>(srcPath, this);
	}

	public void MoveGroup(MonTimeSeriesGroup group){
		if (group == null){
			throw new ArgumentNullException(nameof(group));
		}

		MoveGroup(group.GetObjectPath());
	}

	[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess(IsAllowed = true)]
	[DisplayName("Move time series group(s)")]
	private void MoveGroups([NotNull] MonStrongPath[] srcPath){
		// Paths are moved one at a time. If a later move throws, the earlier ones stay done.
		if (srcPath == null){
			throw new ArgumentNullException(nameof(srcPath));
		}

		foreach (MonStrongPath strongPath in srcPath){
			MoveGroup(strongPath);
		}
	}

	public void MoveGroups(MonTimeSeriesGroup[] groups){
		if (groups == null){
			throw new ArgumentNullException(nameof(groups));
		}

		// Each group's current object path is taken before any move starts.
		MoveGroups(groups.Select(x => x.GetObjectPath()).ToArray());
	}

	[MonChildContainer]
	public IMonTimeSeriesGroup[] Groups{
		// Returns a snapshot taken under the context lock. Later changes to the collection do not
		// show up in the returned array.
		get{
			lock (Context.SyncRoot){
				return _groupCollection.ToArray();
			}
		}
	}

#endregion

#region Time series

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Create time series")]
	public MonTimeSeries CreateSeries(MonTextId id){
		// The cast reaches the explicit interface method. AsNew marks the series as newly created.
		return ((IMonTimeSeriesGroupInternal) this).CreateSeriesInternal(id, MonInstanceOptions.AsNew());
	}

	/// <summary>
	/// Constructs the series in the manager's context, then adds it to the collection.
	/// </summary>
	MonTimeSeries IMonTimeSeriesGroupInternal.CreateSeriesInternal(MonTextId id, MonInstanceOptions options){
		MonTimeSeries timeSeries = new MonTimeSeries(Context, id, options);
		_timeSeriesCollection.AddItem(timeSeries);
		return timeSeries;
	}

	public void DeleteSeries(MonTimeSeries series){
		if (series == null){
			throw new ArgumentNullException(nameof(series));
		}

		// Sends one id and its stamp to the batch overload, which forwards them to RemoveItems.
		DeleteSeries(new[]{series.ID}, new[]{series.Stamp});
	}

	[MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Delete time series")]
	private void DeleteSeries(IList<MonTextId> ids, IList<MonObjectStamp> stamps){
		_timeSeriesCollection?.RemoveItems(ids, stamps);
	}

	/// <summary>
	/// Ids and stamps are paired by position. A null element throws inside the lambda.
	/// </summary>
	public void DeleteSeries(IList<MonTimeSeries> series){
		if (series == null){
			throw new ArgumentNullException(nameof(series));
		}

		MonTextId[] ids = series.Select(x => x.ID).ToArray();
		MonObjectStamp[] stamps = series.Select(x => x.Stamp).ToArray();

		DeleteSeries(ids, stamps);
	}

	[MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Delete time series")]
	private void DeleteSeriesPrivate(int index, int count, MonObjectStamp uid){
		// Removes count items starting at index. The stamp is passed along with the span.
		_timeSeriesCollection?.RemoveSpan(index, count, uid);
	}

	/// <summary>
	/// An unloaded or empty collection does nothing. Otherwise the stamp comes from the item that
	/// GetItemByIndex(index, count) returns, and is used as the span's checker.
	/// </summary>
	public void DeleteSeries(int index, int count){
		if ((_timeSeriesCollection?.Count ?? 0) > 0){
			MonObjectStamp uid = _timeSeriesCollection.GetItemByIndex(index, count).Stamp;
			DeleteSeriesPrivate(index, count, uid);
		}
	}
	
	[MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Clear time series")]
	private void ClearSeriesPrivate(MonConcurrencyCheck check){
		MonCollectionUtils.ClearUtils(_timeSeriesCollection, check);
	}

	public void ClearSeries(){
		// Same pattern as ClearGroups: skips when empty and passes the collection's latest
		// concurrency check to ClearUtils.
		if ((_timeSeriesCollection?.Count ?? 0) > 0){
			ClearSeriesPrivate(_timeSeriesCollection.GetLastConcurrencyCheck());
		}
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Copy time series")]
	public MonTimeSeries CopySeries(MonTextId newId, MonStrongPath path){
		// Deep copy of one source path under one new id. Returns the single element of the result.
		return this.Recreate<MonTimeSeries, MonTextId>(new[]{newId}, new[]{path}, this.Context, MonPrototypeSettings.Deep)[0];
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Copy time series")]
	public MonTimeSeries[] CopySeries(IList<MonTextId> ids, IList<MonStrongPath> paths){
		return this.Recreate<MonTimeSeries, MonTextId>(ids, paths, this.Context, MonPrototypeSettings.Deep);
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Copy time series")]
	private MonTimeSeries[] CopySeriesPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker){
		// The factory lambda tells RecreateSpan how to build each new series in the target
		// context. The source span is identified by path, index, count and checker stamp.
		return this.RecreateSpan<MonTimeSeries, MonTextId>((ctx, id, opt) => new MonTimeSeries(ctx, id, opt), ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
	}

	public MonTimeSeries[] CopySeries(IList<MonTextId> ids, IMonTimeSeriesGroup source, int index, int count){
		if (ids == null){
			throw new ArgumentNullException(nameof(ids));
		}

		if (source == null){
			throw new ArgumentNullException(nameof(source));
		}

		// The checker stamp comes from the source's own series collection. This cast requires the
		// source to implement the internal node interface.
		MonObjectStamp checker = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>) source).Collection.GetItemByIndex(index, count).Stamp;
		// The source is passed to the private method by path, not by reference.
		MonStrongPath sourcePath = source.GetObjectPath();
		return CopySeriesPrivate(ids, sourcePath, index, count, checker);
	}

	[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess(IsAllowed = true)]
	[DisplayName("Move time series")]
	private void MoveSeries([NotNull] MonStrongPath srcPath){
		// The manager is the target, so the series at srcPath moves into this manager.
		MonMosUtils.MoveObjectHelper<MonTextId, MonTimeSeries, IMonTimeSeriesGroupInternal>(srcPath, this);
	}

	public void MoveSeries(MonTimeSeries series){
		if (series == null){
			throw new ArgumentNullException(nameof(series));
		}

		MoveSeries(series.GetObjectPath());
	}

	[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess(IsAllowed = true)]
	[DisplayName("Move time series")]
	private void MoveSeries([NotNull] MonStrongPath[] srcPath){
		if (srcPath == null){
			throw new ArgumentNullException(nameof(srcPath));
		}

		// Moves run in order. A failure partway leaves the earlier moves in place.
		foreach (MonStrongPath strongPath in srcPath){
			MoveSeries(strongPath);
		}
	}

	public void MoveSeries(IList<MonTimeSeries> series){
		if (series == null){
			throw new ArgumentNullException(nameof(series));
		}

		// All paths are collected before the first move.
		MoveSeries(series.Select(x => x.GetObjectPath()).ToArray());
	}

	[MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess(IsAllowed = true)]
	[DisplayName("Move time series")]
	private void MoveSeriesPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp check){
		if (sourcePath == null){
			throw new ArgumentNullException(nameof(sourcePath));
		}

		// Moves the span of count series starting at index from sourcePath into this manager,
		// checked against the given stamp.
		MonMosUtils.MoveObjectSpanUtils<MonTextId, MonTimeSeries, IMonTimeSeriesGroupInternal>(sourcePath, this, index, count, check);
	}

	public void MoveSeries(IMonTimeSeriesGroup source, int index, int count){
		if (source == null){
			throw new ArgumentNullException(nameof(source));
		}

		IMonObjectCollection<MonTextId, MonTimeSeries> collection = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>) source).Collection;

		// A source with no series collection, or an empty one, returns without moving anything.
		if (collection == null || collection.Count <= 0){
			return;
		}

		// Same checker derivation as the span copy: the stamp of the item GetItemByIndex(index,
		// count) returns.
		MonObjectStamp checker = collection.GetItemByIndex(index, count).Stamp;
		MonStrongPath sourcePath = source.GetObjectPath();
		MoveSeriesPrivate(sourcePath, index, count, checker);
	}

	[MonPermission(MonTimeSeriesPermissions.GroupAction)]
	[MonCallerAccess]
	[DisplayName("Group action")]
	private void PerformActionPrivate(MonTimeSeriesGroupActionSettings settings, IList<MonConcurrencyCheck> concurrencyChecks){
		// Wraps the caller's settings in a prepared form, then runs the action with this manager
		// as the root.
		MonTimeSeriesGroupAction action = new MonTimeSeriesGroupAction();
		MonTimeSeriesPreparedGroupActionSettings preparedSettings = new MonTimeSeriesPreparedGroupActionSettings(settings);
		action.PerformGroupAction(this, preparedSettings, concurrencyChecks);
	}

	public void PerformAction(MonTimeSeriesGroupActionSettings settings){
		// Gathers checks over this manager's groups and series, including nested subgroups when
		// ApplyToSubgroups is set.
		IList<MonConcurrencyCheck> checks = this.GetHierarchyConcurrencyChecks<MonTextId, IMonTimeSeriesGroup, MonTextId, MonTimeSeries>(settings.ApplyToSubgroups);
		PerformActionPrivate(settings, checks);
	}

	[MonChildContainer]
	public MonTimeSeries[] TimeSeries{
		get{
			lock (Context.SyncRoot){
				return _timeSeriesCollection.ToArray();
			}
		}
	}

	/// <summary>
	/// A null id throws. A null collection counts as having no conflicts. An id already in the
	/// collection throws DuplicateIdException, whose message includes the id's text.
	/// </summary>
	internal static void ThrowIfTimeSeriesWithSameIdExists(MonTextId id, [CanBeNull] IMonObjectCollection<MonTextId, MonTimeSeries> timeSeries){
		// The cast makes the null test use the equality operator available for MonIdBase rather
		// than any defined on MonTextId.
		if ((MonIdBase) id == null){
			throw new ArgumentNullException(nameof(id));
		}

		if (timeSeries == null){
			return;
		}

		if (timeSeries.ContainsId(id)){
			throw new DuplicateIdException(string.Format(Resources.Error_MonTimeSeriesManager_ThrowIfTimeSeriesWithSameIdExists_Time_series_with_same_id___0___already_exists, id.Text), id);
		}
	}

#region CSV import/export

	/// <summary>
	/// A new CSV action is made on each call, so nothing is kept between exports.
	/// </summary>
	public static string ExportCsv(IMonTimeSeriesGroup group){
		MonTimeSeriesCsvAction action = new MonTimeSeriesCsvAction();
		return action.ExportCsv(group);
	}

	/// <summary>
	/// Takes the target explicitly, so any group can be imported into as well as the manager.
	/// </summary>
	internal static void ImportCsv(IMonTimeSeriesGroup target, string text, MonTimeSeriesCsvImportArgs args){
		MonTimeSeriesCsvAction action = new MonTimeSeriesCsvAction();
		action.Import(text, target, args);
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Import csv")]
	public void ImportCsv(string text, MonTimeSeriesCsvImportArgs args){
		// Sends the manager itself to the static import as the target.
		ImportCsv(this, text, args);
	}

#endregion

#region Import from tags/expressions

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Import from tags")]
	private void ImportFromTagsPrivate(MonTimeSeriesImportSettings settings, IList<MonConcurrencyCheck> concurrencyCheck){
		// The checks passed in describe the source tag hierarchy, not this manager's children.
		MonTimeSeriesHelper.ImportFromTags(this, settings, concurrencyCheck);
	}

	public void ImportFromTags(MonTimeSeriesImportSettings settings, IMonTagGroup tagGroup){
		// Checks are gathered from the given tag group, and from its subgroups when
		// UseForSubgroups is set.
		IList<MonConcurrencyCheck> concurrencyCheck = tagGroup.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(settings.UseForSubgroups);
		ImportFromTagsPrivate(settings, concurrencyCheck);
	}

	[MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
	[MonCallerAccess]
	[DisplayName("Import from expressions")]
	private void ImportFromExpressionsPrivate(MonTimeSeriesImportSettings settings, IList<MonConcurrencyCheck> concurrencyCheck){
		// The checks passed in describe the source expression hierarchy.
		MonTimeSeriesHelper.ImportFromExpressions(this, settings, concurrencyCheck);
	}

	public void ImportFromExpressions(MonTimeSeriesImportSettings settings, IMonExpressionGroup expressionGroup){
		if (expressionGroup == null){
			throw new ArgumentNullException(nameof(expressionGroup));
		}

		// Checks are gathered from the given expression group, and from its subgroups when
		// UseForSubgroups is set.
		IList<MonConcurrencyCheck> concurrencyCheck = expressionGroup.GetHierarchyConcurrencyChecks<MonTextId, IMonExpressionGroup, MonTextId, MonExpression>(settings.UseForSubgroups);
		ImportFromExpressionsPrivate(settings, concurrencyCheck);
	}

	#endregion

#endregion

#endregion
}
}
