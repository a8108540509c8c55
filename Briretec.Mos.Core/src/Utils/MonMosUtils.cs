/*
 * Provides static helpers shared by the server core. It maps object-type enum values to CLR types
 * and back, and runs a remote member call inside a change-tracker transaction after checking
 * caller access and user permissions. It also builds unique text ids by appending the next free
 * numeric suffix. Tree helpers walk object hierarchies through MonTreeUtils.DepthFirstAction to
 * count nodes, flatten subtrees, set liveness flags, build concurrency checks and move objects
 * between parent collections. Runtime helpers start and stop device trees by pushing stages and
 * statuses into their services, and small converters map statuses to and from OPC UA status codes.
 * Apart from constants and readonly values, the shared static state is the IsDefaultDataFileMode
 * flag and one static event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Jint;
using Briretec.Common.Infrastructure;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Opc.Ua;

namespace Briretec.Mos.Core.Utils
{
    public static class MonMosUtils
    {
        public const int NETWORK_LAG_MILLIS = 2500;

        public const int NETWORK_LAG_RATIO = 10;

        public const int LOG_MESSAGE_INTERVAL = 20000;

        public const int ZERO = 0;

        public const int ONE = 1;

        /// <summary>
        /// A relative two-level folder path made of the branding company and short product name,
        /// joined with the platform separator. It is computed once when the class is first
        /// initialised, so later changes to MonBranding.Current are not reflected here.
        /// </summary>
        public static readonly string PROGRAM_DATA_FOLDER = Path.Combine(MonBranding.Current.Company, MonBranding.Current.ShortProductName);

        public static readonly Guid DEFAULT_TRANSACTION_ID = Guid.Empty;

        /// <summary>
        /// Named statuses used by device and value logic. TerminateExecution compares its status
        /// argument against DisabledStatus, so the choice of status for each of these fields
        /// changes runtime behaviour, not just labels.
        /// </summary>
        public static readonly MonValueStatus InitialStatus = MonValueStatus.UncertainInitialValue;

        /// <summary>
        /// Passing this exact status to TerminateExecution makes the obtain services keep their
        /// last values instead of resetting them.
        /// </summary>
        public static readonly MonValueStatus DisabledStatus = MonValueStatus.UncertainLastUsableValue;

        public static readonly MonValueStatus CancelledStatus = MonValueStatus.BadRequestCancelledByClient;

        public static readonly MonValueStatus UnsolicitedInitialStatus = MonValueStatus.Uncertain;

        public static readonly MonValueStatus InvalidTimestamp = MonValueStatus.BadInvalidTimestamp;

        public static readonly MonValueStatus InvalidStatus = MonValueStatus.BadInvalidState;

        public static readonly MonValueStatus NotFound = MonValueStatus.BadNotFound;

        public static readonly MonValueStatus NotSupported = MonValueStatus.BadNotSupported;

        internal static bool IsDefaultDataFileMode;

        /// <summary>
        /// The largest Int32, for APIs that take "no limit" as a count.
        /// </summary>
        public const int MaxInt32 = int.MaxValue;

        #region GetMonObjectClass/GetMonObjectType

        /// <summary>
        /// Maps each object-type value to the CLR type that represents it. Several kinds map to an
        /// interface rather than a class (Device, ValueConverter, DataAddress, StoreProvider and
        /// others), so the result cannot always be instantiated directly.
        /// </summary>
        public static Type GetMonObjectClass(MonObjectType objectType)
        {
            switch (objectType)
            {
                case MonObjectType.User:
                    return typeof(MonUser);
                case MonObjectType.Role:
                    return typeof(MonRole);
                case MonObjectType.SecurityManager:
                    return typeof(MonSecurityManager);
                case MonObjectType.UserRole:
                    return typeof(MonUserRole);
                case MonObjectType.DeviceManager:
                    return typeof (MonDeviceManager);
                case MonObjectType.DeviceGroup:
                    return typeof (MonDeviceGroup);
                case MonObjectType.Device:
                    return typeof (IMonDeviceBase);
                case MonObjectType.TagsManager:
                    return typeof (MonTagManager);
                case MonObjectType.TagGroup:
                    return typeof (MonTagGroup);
                case MonObjectType.Tag:
                    return typeof (MonTag);
                case MonObjectType.ValueConverter:
                    return typeof (IMonValueConverter);
                case MonObjectType.DataAddress:
                    return typeof (IMonDataAddressBase);
                case MonObjectType.DataAddressPart:
                    return typeof (IMonDataAddressPart);
                case MonObjectType.OpcUaManager:
                    return typeof (MonOpcUaManager);
                case MonObjectType.OpcUaSecurityPolicy:
                    return typeof (MonOpcUaSecurityPolicy);
                case MonObjectType.ReferenceInfo:
                    return typeof (IMonPropertyReferenceInfo);
                case MonObjectType.Certificate:
                    return typeof (MonX509Certificate);
                case MonObjectType.ServerManager:
                    return typeof (MonServerManager);
                case MonObjectType.TimeSeriesManager:
                    return typeof (MonTimeSeriesManager);
                case MonObjectType.TimeSeriesGroup:
                    return typeof (MonTimeSeriesGroup);
                case MonObjectType.TimeSeries:
                    return typeof (MonTimeSeries);
                case MonObjectType.StoreProvider:
                    return typeof (IMonStoreProvider);
                case MonObjectType.StoreAddress:
                    return typeof (IMonStoreAddress);
                case MonObjectType.StoreManager:
                    return typeof (MonStoreManager);
                case MonObjectType.ScriptManager:
                    return typeof (MonScriptManager);
                // Для обратной совместимости.
                case MonObjectType.Module:
                    return typeof (MonModule);
                case MonObjectType.ExpressionGroup:
                    return typeof (MonExpressionGroup);
                case MonObjectType.Expression:
                    return typeof (MonExpression);
                case MonObjectType.IncludedModule:
                    return typeof (MonLinkedModule);
                case MonObjectType.ExpressionTrigger:
                    return typeof (IMonExpressionTrigger);
                case MonObjectType.ClientRight:
                    return typeof(MonLocalClientAccessInfo);
                case MonObjectType.OpcUaAlias:
                    return typeof(MonOpcUaAlias);
                case MonObjectType.DevicePart:
                    return typeof(IMonDevicePart);

                // The two method-argument kinds have no class here and fall into the exception,
                // although GetMonObjectType does return them for the argument classes. Any enum
                // value not listed also throws.
                case MonObjectType.MonMethodInputArgument:

                case MonObjectType.MonMethodOutputArgument:
                default:
                    throw new ArgumentOutOfRangeException(nameof(objectType), objectType, null);
            }
        }

        /// <summary>
        /// Reverse of GetMonObjectClass: tests the given type against each known class or interface
        /// with IsAssignableFrom and returns the first match. Derived and implementing types are
        /// therefore classified by their base.
        /// </summary>
        public static MonObjectType GetMonObjectType(Type objectClass)
        {
            // The checks run in a fixed order and the first match wins. A type assignable to two
            // of the listed types is classified by the earlier test, so reordering these lines can
            // change results.
            if (typeof (MonSecurityManager).IsAssignableFrom(objectClass))
                return MonObjectType.SecurityManager;
            if (typeof (MonUserRole).IsAssignableFrom(objectClass))
                return MonObjectType.UserRole;
            if (typeof (MonUser).IsAssignableFrom(objectClass))
                return MonObjectType.User;
            if (typeof (MonRole).IsAssignableFrom(objectClass))
                return MonObjectType.Role;
            if (typeof (MonDeviceManager).IsAssignableFrom(objectClass))
                return MonObjectType.DeviceManager;
            if (typeof (IMonDeviceGroup).IsAssignableFrom(objectClass))
                return MonObjectType.DeviceGroup;
            if (typeof (IMonDeviceBase).IsAssignableFrom(objectClass))
                return MonObjectType.Device;
            if (typeof (MonTagManager).IsAssignableFrom(objectClass))
                return MonObjectType.TagsManager;
            if (typeof (IMonTagGroup).IsAssignableFrom(objectClass))
                return MonObjectType.TagGroup;
            if (typeof (MonTag).IsAssignableFrom(objectClass))
                return MonObjectType.Tag;
            if (typeof (IMonValueConverter).IsAssignableFrom(objectClass))
                return MonObjectType.ValueConverter;
            if (typeof (IMonDataAddressBase).IsAssignableFrom(objectClass))
                return MonObjectType.DataAddress;
            if (typeof (IMonDataAddressPart).IsAssignableFrom(objectClass))
                return MonObjectType.DataAddressPart;
            if (typeof (MonOpcUaManager).IsAssignableFrom(objectClass))
                return MonObjectType.OpcUaManager;
            if (typeof (MonOpcUaSecurityPolicy).IsAssignableFrom(objectClass))
                return MonObjectType.OpcUaSecurityPolicy;
            if (typeof (IMonPropertyReferenceInfo).IsAssignableFrom(objectClass))
                return MonObjectType.ReferenceInfo;
            if (typeof (MonX509Certificate).IsAssignableFrom(objectClass))
                return MonObjectType.Certificate;
            if (typeof (MonServerManager).IsAssignableFrom(objectClass))
                return MonObjectType.ServerManager;
            if (typeof (MonTimeSeriesManager).IsAssignableFrom(objectClass))
                return MonObjectType.TimeSeriesManager;
            if (typeof (IMonTimeSeriesGroup).IsAssignableFrom(objectClass))
                return MonObjectType.TimeSeriesGroup;
            if (typeof (MonTimeSeries).IsAssignableFrom(objectClass))
                return MonObjectType.TimeSeries;
            if (typeof (IMonStoreProvider).IsAssignableFrom(objectClass))
                return MonObjectType.StoreProvider;
            if (typeof (IMonStoreAddress).IsAssignableFrom(objectClass))
                return MonObjectType.StoreAddress;
            if (typeof (MonStoreManager).IsAssignableFrom(objectClass))
                return MonObjectType.StoreManager;
            if (typeof (MonModule).IsAssignableFrom(objectClass))
                return MonObjectType.Module;
            if (typeof (MonScriptManager).IsAssignableFrom(objectClass))
                return MonObjectType.ScriptManager;
            if (typeof (MonExpressionGroup).IsAssignableFrom(objectClass))
                return MonObjectType.ExpressionGroup;
            if (typeof (MonExpression).IsAssignableFrom(objectClass))
                return MonObjectType.Expression;
            if (typeof (MonLinkedModule).IsAssignableFrom(objectClass))
                return MonObjectType.IncludedModule;
            if (typeof (IMonExpressionTrigger).IsAssignableFrom(objectClass))
                return MonObjectType.ExpressionTrigger;
            if (typeof (MonOpcUaAlias).IsAssignableFrom(objectClass))
                return MonObjectType.OpcUaAlias;
            if (typeof(MonLocalClientAccessInfo).IsAssignableFrom(objectClass))
                return MonObjectType.ClientRight;
            if (typeof (MonMethodInputArgument).IsAssignableFrom(objectClass))
                return MonObjectType.MonMethodInputArgument;
            if (typeof (MonMethodOutputArgument).IsAssignableFrom(objectClass))
                return MonObjectType.MonMethodOutputArgument;
            if (typeof (IMonDevicePart).IsAssignableFrom(objectClass))
                return MonObjectType.DevicePart;

            // Reached for unknown types and also for a null argument, because IsAssignableFrom
            // returns false for null. The exception message is the parameter name.
            throw new ArgumentException(nameof(objectClass));
        }

        #endregion

        /// <summary>
        /// Reads the MonTransactionSettings attribute from the member, searching inherited
        /// attributes too, and takes the first one found. Members without the attribute get
        /// MonTransactionSettings.Default, so callers never receive null.
        /// </summary>
        public static MonTransactionSettings GetTransactionSettings(this MemberInfo memberInfo)
        {
            if (memberInfo == null)
                throw new ArgumentNullException("memberInfo");

            MonTransactionSettings settings = (MonTransactionSettings)memberInfo.GetCustomAttributes(typeof(MonTransactionSettings), true).FirstOrDefault();
            if (settings != null)
                return settings;

            return MonTransactionSettings.Default;
        }

        /// <exception cref="InvalidOperationException"><paramref name="descriptor"/>'s TargetObjectPath represents a path a non-existing object.</exception>
        /// <exception cref="Exception">Exceptions thrown by change tracker implementation.</exception>
        /// <exception cref="Exception">Exceptions thrown by <paramref name="descriptor"/>'s CallerInfo <see cref="ITransactionCaller"/>.</exception>
        /// <exception cref="MonAccessDeniedException">User doesn't have permissions to make changes on specified object.</exception>
        public static void ExecuteTransaction(IMonContext context, MonTransactionDescriptor descriptor, MonProgressReporter reporter)
        {
            // Runs a member call described by the descriptor against an object located by path.
            // The steps are: resolve the target, require the caller attribute to allow remote
            // calls, check permissions in server contexts, open a transaction and a scope, invoke
            // the member, and always close the scope and the transaction it opened.
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (descriptor == null)
                throw new ArgumentNullException(nameof(descriptor));

            IMonTrackingObject target = MonPathUtils.FindIdenticalObject(descriptor.TargetObjectPath, context);
            if (target == null)
                throw new InvalidOperationException(string.Format(Resources.Error_TargetObjectNotFound, descriptor.TargetObjectPath.Stamp));

            // The descriptor resolves its member against the resolved target instance, so the
            // attribute checks below apply to the member on the target's actual type.
            MemberInfo callerInfo = descriptor.CallerInfo.GetMemberInfo(target);

            // Members must opt in explicitly. A missing MonCallerAccessAttribute is treated the
            // same as one whose IsAllowed is false.
            MonCallerAccessAttribute accessAttribute = callerInfo.GetMemberAttributeEx<MonCallerAccessAttribute>(true);

            if (accessAttribute == null || !accessAttribute.IsAllowed)
                throw new InvalidOperationException(Resources.Error_RemoteCallIsNotSupported);

            //
            // Security check
            //

            {
                // The permission check runs only for server contexts. Other context kinds skip
                // this whole block and go straight to execution.
                IMonServerContext serverContext = context as IMonServerContext;

                if (serverContext != null)
                {
                    MonPermissionAttribute permissionAttribute = callerInfo.GetMemberAttributeEx<MonPermissionAttribute>(true);

                    if (permissionAttribute == null)
                        throw new InvalidOperationException(Resources.Error_IllegalAccess);

                    MonRuntimeUser user = serverContext.GetCurrentUser();

                    if (user == null)
                        throw new InvalidOperationException(Resources.Error_IllegalAccess);

                    IEnumerable<Enum> permissions = null;

                    // Dynamic permissions are computed by the target for this particular member.
                    // Otherwise they come from the enum values listed on the attribute itself.
                    if (permissionAttribute.IsDynamic)
                        permissions = ((IMonTrackingObjectInternal)target).GetDynamicPermissions(callerInfo);
                    else
                        permissions = permissionAttribute.UnwrapPermissions();

                    // An empty permission set denies access rather than allowing it. For example,
                    // with permissions {Read, Write}, a user holding only Read fails because Write
                    // is not granted. The user must hold every listed permission.
                    if (!permissions.Any() || permissions.Any(@enum => !user.HasAccessTo(@enum)))
                        throw new InvalidOperationException(string.Format(Resources.Error_AccessDeniedForUser, user.UserName));
                }
            }

            //
            // Transaction execution
            //

            MonTransactionResult transactionResult = new MonTransactionResult();
            // Tracks whether this call opened the transaction. The finally block closes the scope
            // and the transaction only when this is true.
            bool isNewContext = false;

            try
            {
                isNewContext = context.ChangeTracker.OpenTransaction(descriptor, GetTransactionSettings(callerInfo), reporter);

                // A false return means this call opened no transaction. The exception lands in the
                // general catch below, but because isNewContext stays false, nothing is closed.
                if (isNewContext == false)
                    throw new InvalidOperationException(Resources.Error_FailedToOpenTransactionAlreadyOpened);

                // The call runs in a scope of the transaction, as the aspects woven around a
                // setter or a method opened one (nothing weaves them): its changes are recorded
                // there, and undone when it fails.
                context.ChangeTracker.CurrentTransaction.OpenScope();

                // The parent argument is null here; the callback receives only the member being
                // called.
                MonOpenTransactionArgs args = new MonOpenTransactionArgs(null, callerInfo);
                
                ((IMonTrackingObjectInternal)target).AfterOpenTransactionCallback(args);

                // The call goes through reflection, so exceptions thrown by the member arrive
                // wrapped in TargetInvocationException.
                descriptor.CallerInfo.Call(target);
            }
            catch (TargetInvocationException exception)
            {
                // The wrapper is stripped so that callers see the member's own exception.
                // Rethrowing it this way restarts its stack trace at this line.
                transactionResult = new MonTransactionResult(MonTransactionResultType.Failed, exception.InnerException);

                throw exception.InnerException;
            }
            catch (Exception exception)
            {
                // Any other failure, including failures from OpenTransaction, the scope or the
                // callback, is recorded as Failed and rethrown unchanged.
                transactionResult = new MonTransactionResult(MonTransactionResultType.Failed, exception);

                throw;
            }
            finally
            {
                // The closing order mirrors the opening order: close the scope (rolling back when
                // the result is Failed), notify the target with the result, then close the
                // transaction. On success, transactionResult keeps the instance created before the
                // try block.
                if (isNewContext)
                {
                    context.ChangeTracker.CurrentTransaction.CloseScope(transactionResult.ResultType == MonTransactionResultType.Failed);

                    MonCloseTransactionArgs closeArgs = new MonCloseTransactionArgs(null, callerInfo, transactionResult);

                    ((IMonTrackingObjectInternal)target).BeforeCloseTransactionCallback(closeArgs);
                    
                    // The second argument is passed as false for every call made from this method.
                    context.ChangeTracker.CloseTransaction(transactionResult, false);
                }
            }
        }

        #region GetNextUniqueId

        /// <summary>
        /// Builds the next id by appending the next free index to the template. For example, the
        /// template "Device" with existing ids "Device1" and "Device4" gives "Device5". With no
        /// matching ids it gives "Device1".
        /// </summary>
        public static MonTextId GetNextUniqueId(string template, IEnumerable<MonTextId> existingIds)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            if (existingIds == null)
                throw new ArgumentNullException("existingIds");

            int index = GetNextTextIdIndex(template, existingIds.Select(x => x.Text));

            return new MonTextId(template + index);
        }

        /// <summary>
        /// Strips the trailing run of numeric characters. "Device144" becomes "Device", and "A1B2"
        /// becomes "A1B". char.IsNumber also accepts non-ASCII numeric characters. Null or
        /// whitespace input throws.
        /// </summary>
        public static string ExtractNameTemplate(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException("input");

            for (int index = input.Length - 1; index >= 0; index--)
            {
                if (!char.IsNumber(input[index]))
                {
                    if (index != input.Length)
                        return input.Substring(0, index + 1);

                    return input;
                }
            }

            // Reached only when every character is numeric. For example, "123" yields an empty
            // string here, whereas ExtractTemplateFromText returns "123" unchanged.
            return string.Empty;
        }

        /// <summary>
        /// The same trailing-digit trim as ExtractNameTemplate, applied to a memory slice. The
        /// result is a Slice of the input, not a copy, and empty input returns empty instead of
        /// throwing.
        /// </summary>
        public static ReadOnlyMemory<char> RemoveDigitsFromEnd(ReadOnlyMemory<char> input)
        {
            if (input.IsEmpty)
                return ReadOnlyMemory<char>.Empty;

            for (int index = input.Length - 1; index >= 0; index--)
            {
                if (!char.IsNumber(input.Span[index]))
                {
                    if (index != input.Length)
                        return input.Slice(0, index + 1);

                    return input;
                }
            }

            return ReadOnlyMemory<char>.Empty;
        }


        /// <summary>
        /// Per-basis state for EnsureNamesUniqueness: the highest index seen so far, and whether
        /// the existing names have already been scanned for that basis.
        /// </summary>
        private class MonIndexData
        {
            private int _maxIndex;

            public void SetMaxOrNothing(int index)
            {
                // The maximum starts at 0, so a negative or zero index never lowers it. The first
                // renumbered name of a basis with no indexed names gets index 1.
                _maxIndex = Math.Max(_maxIndex, index);
            }

            /// <summary>
            /// Set once the existing names have been searched for this basis, so that the scan runs
            /// at most once per basis in a call.
            /// </summary>
            public bool Scanned { get; set; }

            public int MaxIndex => _maxIndex;
        }

        /// <summary>
        /// Records an index under the expression's basis, creating the entry on first use. The new
        /// MonIndexData is built on every call and is only kept if the basis is absent.
        /// </summary>
        private static void AddOrUpdateIndexData(Dictionary<MonAlphanumericExpression, MonIndexData> dictionary, MonAlphanumericExpression expression, int index)
        {
            MonAlphanumericExpression basis = expression.GetBasis();

            MonIndexData newIndexData = new MonIndexData();

            MonIndexData indexData = dictionary.GetOrAddNew(basis, newIndexData);

            indexData.SetMaxOrNothing(index);
        }

        /// <summary>
        /// Returns one id per preferred name, in the same order. A name is kept as-is when scanNow
        /// is false, containsId rejects it and no earlier result used it. Every other name is
        /// renumbered to one above the highest index found for its basis among the existing names
        /// and the results so far. The existing names are examined lazily, once per basis.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "LoopCanBeConvertedToQuery")]
        public static MonTextId[] EnsureNamesUniqueness(IEnumerable<(MonTextId id, MonAlphanumericExpression expression)> existingNames, IEnumerable<(MonTextId id, MonAlphanumericExpression expression)> preferredNames, Func<MonTextId, bool> containsId, bool scanNow)
        {
            if (existingNames == null)
                throw new ArgumentNullException("existingNames");
            if (preferredNames == null)
                throw new ArgumentNullException("preferredNames");
            if (containsId == null)
                throw new ArgumentNullException("containsId");

            // Both inputs are copied into lists, and the existing list is consumed during
            // scanning. Entries of a basis are removed once that basis is scanned, so later scans
            // for other bases visit fewer items.
            List<(MonTextId id, MonAlphanumericExpression expression)> namesList = new List<(MonTextId id, MonAlphanumericExpression expression)>(preferredNames);
            List<(MonTextId id, MonAlphanumericExpression expression)> existing = new List<(MonTextId id, MonAlphanumericExpression expression)>(existingNames);
            // result[i] always holds the final id for namesList[i], so callers can pair outputs
            // with inputs by position.
            MonTextId[] result = new MonTextId[namesList.Count];
            // Holds every id produced so far in this call. It lets a later preferred name that
            // duplicates an earlier result be detected even when containsId does not know about
            // it.
            HashSet<MonTextId> set = new HashSet<MonTextId>();

            // Keyed by basis. Entries are created both by kept names, which record their index,
            // and by renamed names, which also trigger the scan.
            Dictionary<MonAlphanumericExpression, MonIndexData> indexDataCache = new Dictionary<MonAlphanumericExpression, MonIndexData>();
            for (int i = 0; i != namesList.Count; ++i)
            {
                (MonTextId id, MonAlphanumericExpression expression) = namesList[i];
                // With scanNow true this test always fails, so every name takes the renumbering
                // branch.
                if (!scanNow && !containsId(id) && !set.Contains(id))
                {//then we know that id is unique and we don't need to do anything
                    result[i] = id;
                    // Kept names still record their index, so a later conflicting name of the same
                    // basis is numbered above them.
                    set.Add(result[i]);

                    //update index datas
                    if (expression.HasIndex)
                        AddOrUpdateIndexData(indexDataCache, expression, expression.Index);
                }
                else
                {//then we need to convert id to unique one
                    // Renumbering groups names by basis rather than by full text, so names that
                    // share a basis share one counter.
                    MonAlphanumericExpression basis = expression.GetBasis();

                    MonIndexData newIndexDataToInsert = new MonIndexData();
                    MonIndexData indexData = indexDataCache.GetOrAddNew(basis, newIndexDataToInsert);

                    // The first conflict for a basis scans all remaining existing names with that
                    // basis and folds their indexes into MaxIndex. Later conflicts reuse the
                    // stored maximum, because every id issued since then went through the same
                    // MaxIndex.
                    if (!indexData.Scanned)
                    {//run through namesList and find items with the same base but have more entire index
                        //scan all on the first pass (implies also that previous branch was taken at least once this run)
                        int arrayIndex = 0;
                        
                        while (arrayIndex < existing.Count)
                        {
                            (MonTextId id2, MonAlphanumericExpression expression2) = existing[arrayIndex];
                            MonAlphanumericExpression currentBasis = expression2.GetBasis();

                            if (basis == currentBasis)
                            {
                                if (expression2.HasIndex)
                                {//update indexdata
                                    indexData.SetMaxOrNothing(expression2.Index);
                                }
                                
                                // Removing at the current position without advancing arrayIndex
                                // keeps the loop on the next element, which has shifted into this
                                // slot.
                                existing.RemoveAt(arrayIndex);
                            }
                            else
                            {
                                arrayIndex++;
                            }
                        }
                        // Example: existing entries of this basis carry indexes 3 and 7, so
                        // MaxIndex is 7. The next line raises it to 8, and this name is rebuilt
                        // with index 8. A second conflict of the same basis skips the scan and
                        // gets 9.
                        indexData.Scanned = true;
                        //make result id basis+maxIndex+1
                    }//else   means that we've scanned this basis earlier
                        //we don't need to check this basis again -- because we already know the index
                        //and after adding it to result it will be in universe (namesList+existingNames)
                    indexData.SetMaxOrNothing(indexData.MaxIndex + 1);

                    //update indexdata -- ensure that it will be greater that current max index
                    MonAlphanumericExpression resultExpression = expression.SpecifyIndex(indexData.MaxIndex);
                    // The id is taken from the expression's text after SpecifyIndex, not from the
                    // template plus a number, so the expression controls where the index appears.
                    result[i] = new MonTextId(resultExpression.AsText);
                    set.Add(result[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets next unique text identifier (ID) for specified text (<paramref name="template"/>) from specified <paramref name="items"/>.
        /// It selects all items (<paramref name="items"/>) starting with specified text (<paramref name="template"/>) then determines the maximum index value and returns (max + 1).
        /// </summary>
        /// <param name="template">Text to be used in searching.</param>
        /// <param name="items">List of items to be examined.</param>
        /// <returns>Next unique text identifier (ID) for specified text (<paramref name="template"/>).</returns>
        /// <exception cref="ArgumentNullException"><paramref name="items"/> is <see langword="null"/>.</exception>
        /// 
        public static int GetNextTextIdIndex(string template, IEnumerable<string> items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            // The pattern matches text that starts with the template, ignoring case, followed by
            // at least one digit. The template is escaped so its characters are matched literally.
            // A null template acts as an empty one, so any text starting with a digit qualifies.
            Regex regex = new Regex("^" + Regex.Escape(template ?? string.Empty) + @"\d+", RegexOptions.IgnoreCase);
            // RightToLeft makes Match return the last run of digits in the text, which is not
            // necessarily the run right after the template.
            Regex indexRegex = new Regex(@"\d+", RegexOptions.RightToLeft);

            List<string> namesList = new List<string>();
            foreach (string text in items.ToArray())
            {
                if (text != null && regex.IsMatch(text))
                    namesList.Add(text);
            }

            int currentIndex = 0;
            foreach (string name in namesList)
            {
                int index;
                // Example with template "Tag": "Tag3" gives 3, "tag12x" gives 12, and "Tag5b7"
                // gives 7, its last digit run. The maximum is 12, so 13 is returned. A digit run
                // too large for an int fails TryParse and is ignored.
                if (int.TryParse(indexRegex.Match(name).Value, out index))
                {
                    if (currentIndex < index)
                        currentIndex = index;
                }
            }

            // With no matching names currentIndex stays 0, so the first index returned is 1.
            return (currentIndex + 1);
        }

        #endregion

        public static string GetDisplayName(this MemberInfo member, bool extractTemplate = true)
        {
            // Uses the last DisplayNameAttribute found, searching inherited attributes too, or
            // falls back to the member name. By default trailing digits are stripped, so a display
            // name "Channel2" is returned as "Channel".
            if (member == null)
                throw new ArgumentNullException("member");

            DisplayNameAttribute[] attributes = (DisplayNameAttribute[]) member.GetCustomAttributes(typeof(DisplayNameAttribute), true);
            DisplayNameAttribute attribute = attributes.LastOrDefault();

            string name = attribute == null ? member.Name : attribute.DisplayName;

            // ExtractTemplateFromText throws for a null or whitespace name, so a
            // DisplayNameAttribute with such a value makes this call throw unless extractTemplate
            // is false.
            if (extractTemplate)
                return ExtractTemplateFromText(name);

            return name;
        }

        public static string GetDisplayName(Type enumType, string itemName)
        {
            // Looks up the enum item by name and takes the first member returned. An unknown name
            // gives an empty array and an ArgumentException. Unlike the MemberInfo overload, this
            // one reads MonDisplayNameAttribute and leaves trailing digits intact.
            MemberInfo[] members = enumType.GetMember(itemName);
            if (members == null || members.Length == 0)
                throw new ArgumentException(nameof(itemName));
            var member = members[0];

            var attributes = (MonDisplayNameAttribute[])member.GetCustomAttributes(typeof(MonDisplayNameAttribute), true);
            var attribute = attributes.LastOrDefault();

            if (attribute != null)
                return attribute.Name;

            return member.Name;
        }

        public static bool IsObsolete(Type enumType, string itemName)
        {
            // Indexes the GetMember result directly, so an item name that does not exist on the
            // type ends in IndexOutOfRangeException rather than a false result.
            var obsoleteAttribute = (ObsoleteAttribute[])enumType.GetMember(itemName)[0].GetCustomAttributes(typeof(ObsoleteAttribute), true);
            var attribute = obsoleteAttribute.LastOrDefault();

            return attribute != null;
        }


        /// <summary>
        /// Найти в строке template некоторый текст и отбросить в нем все символы, начиная с последнего в котором нет цифровых символов
        /// 
        /// Например, для строки "Device144" функция вернет "Device"
        /// </summary>
        /// <param name="text">Строка textId для обработки</param>
        /// <returns></returns>
        public static string ExtractTemplateFromText(string text)
        {
            // Unlike ExtractNameTemplate, a character counts as a digit only if int.TryParse
            // accepts it alone, which limits it to 0 to 9.
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentException("text");

            for (int index = text.Length - 1; index >= 0; index--)
            {
                int dummy;

                // Each trailing digit is skipped. The first non-digit found from the end ends the
                // template, so "Device144" stops at 'e' and returns "Device".
                if (int.TryParse(text[index].ToString(CultureInfo.InvariantCulture), out dummy))
                    continue;

                return text.Substring(0, index + 1);
            }

            // Reached when every character is a digit, in which case the whole text is returned
            // unchanged rather than an empty string.
            return text;
        }

        internal static void SetActiveState(this IMonTrackingObject startNode, bool state)
        {
            // Walks the subtree in pre-order and sets IsAlive on every node that exposes MetaInfo,
            // the start node included. Nodes without MetaInfo are skipped, but their children are
            // still visited. Children are copied to an array before being visited.
            if (startNode == null) throw new ArgumentNullException("startNode");

            MonTreeUtils.DepthFirstAction(MonTreeTraversalOrder.PreOrder, startNode,
                (x) => x.GetChildItems().ToArray(),
                (x) =>
                {
                    var metaInfoObject = x as IMonProvideObjectMetaInfo;
                    if (metaInfoObject != null)
                    {
                        metaInfoObject.MetaInfo.IsAlive = state;
                    }
                });
        }

        public static IEnumerable<T> GetMonPropertyMetadata<T>(PropertyInfo propertyInfo) where T : MonMemberMetadataAttribute
        {
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            // Attributes are collected in the order GetCustomAttributes returns them, including
            // inherited ones.
            T[] metadataArray = propertyInfo.GetCustomAttributes(typeof(T), true).Cast<T>().ToArray();
            List<T> metadataList = new List<T>();

            foreach (T metadata in metadataArray)
            {
                metadataList.Add(metadata);

                // Collection stops after the first attribute whose UseInheritedMetadata is false,
                // and that attribute is included. For example, [A(true), B(false), C] yields [A,
                // B].
                if (!metadata.UseInheritedMetadata)
                    break;
            }

            return metadataList.ToArray();
        }

        /// <exception cref="ArgumentNullException">The <paramref name="metaInfoObject"/> is <see langword="null"/> or <paramref name="initialization"/> is <see langword="null"/>.</exception>
        internal static void RunWithoutUndoEngine<T>(this T metaInfoObject, Action<T> initialization) where T: IMonProvideObjectMetaInfo
        {
            if (metaInfoObject == null)
                throw new ArgumentNullException(nameof(metaInfoObject));
            if (initialization == null)
                throw new ArgumentNullException(nameof(initialization));

            // IsInitialized is held false while the action runs and restored in the finally block,
            // even when the action throws. Nested calls restore their own saved value, so the
            // outermost call puts back the original.
            var isInitialized = metaInfoObject.MetaInfo.IsInitialized;

            try
            {
                metaInfoObject.MetaInfo.IsInitialized = false;

                initialization.Invoke(metaInfoObject);
            }
            finally
            {
                metaInfoObject.MetaInfo.IsInitialized = isInitialized;
            }
        }

        public static void MoveObjectHelper<TID, TItem, TDestination>(MonStrongPath sourceObjPath, TDestination destParent)
            where TID : MonIdBase
            where TItem : IMonTrackingObject, IMonUniqueObject<TID>
            where TDestination : IMonTrackingObject, IMonContextDependent, IMonHierarchicalNodeInternal<TID, TItem>
        {
            if (destParent == null)
                throw new ArgumentNullException(nameof(destParent));
            if (sourceObjPath == null)
                throw new ArgumentNullException(nameof(sourceObjPath));
            // Rejects moving an object under its own subtree, that is, when the destination path
            // lies inside the source path.
            if (MonPathUtils.IsSubPathOf(MonPathUtils.GetObjectPath(destParent), sourceObjPath))
                throw new ArgumentException(Properties.Resources.Error_MonUtils_MoveObjectHelper_NodeCannotBeMovedToDescendantOfItself);

            // The source is resolved in the destination's context and must be of the item type. A
            // missing object or one of another type throws ArgumentException with the path stamp.
            IMonTrackingObject sourceObject = MonPathUtils.FindIdenticalObject(sourceObjPath, destParent.Context);

            TItem objToMove;
            if (sourceObject is TItem)
            {
                objToMove = (TItem)sourceObject;
            }
            else
            {
                throw new ArgumentException(string.Format(Resources.Error_Common_ItemNotFound, sourceObjPath.Stamp));
            }

            IMonTrackingObjectInternal objToMoveInternal = (IMonTrackingObjectInternal)objToMove;

            // The moving flag is raised before removal and cleared after insertion, so code
            // reacting to the remove and add can tell that this is a move rather than a delete
            // followed by a create.
            objToMoveInternal.SetIsMoving(true);

            //remove from old parent
            ((IMonHierarchicalNodeInternal<TID, TItem>)objToMove.GetParent()).Collection.RemoveItem(objToMove.ID, objToMove.Stamp);
            //add to new parent
            destParent.Collection.AddItem(objToMove);

            objToMoveInternal.SetIsMoving(false);
        }

        public static void MoveObjectSpanUtils<TID, TItem, TDestination>(
            MonStrongPath sourcePath,
            TDestination destParent,
            int index,
            int count,
            MonObjectStamp check)

            where TID : MonIdBase
            where TItem : IMonTrackingObject, IMonUniqueObject<TID>
            where TDestination : IMonTrackingObject, IMonContextDependent, IMonHierarchicalNodeInternal<TID, TItem>
        {
            if (destParent == null)
                throw new ArgumentNullException(nameof(destParent));
            if (sourcePath == null)
                throw new ArgumentNullException(nameof(sourcePath));

            var destPath = MonPathUtils.GetObjectPath(destParent);

            // Here sourcePath names the source container, not an item. Moving a span into the same
            // container returns without any change.
            if (sourcePath.Equals(destPath))
                return;

            IMonHierarchicalNodeInternal<TID, TItem> sourceParent = MonPathUtils.FindIdenticalObject(sourcePath, destParent.Context) as IMonHierarchicalNodeInternal<TID, TItem>;

            if (sourceParent == null)
                throw new ArgumentException(string.Format("Failed to find the source container by the path '{0}'", sourcePath.AsText()));

            IMonObjectCollection<TID, TItem> sourceCollection = sourceParent.Collection;

            // ShouldConcurrentAccessCheck returns true for any owner, so the check against index,
            // count and check always runs before the span is read.
            if (ShouldConcurrentAccessCheck(sourceCollection.GetOwner()))
                sourceCollection.ThrowOrCheckConcurrency(index, count, check);

            // The span is read before RemoveSpan so that the same item instances can be re-added
            // to the destination. The order is: flag as moving, remove, add, clear the flag.
            IList<TItem> objectsToMove = sourceCollection.GetSpan(index, count);

            foreach (TItem objToMove in objectsToMove)
            {
                ((IMonTrackingObjectInternal)objToMove).SetIsMoving(true);
            }

            //remove from source collection
            sourceCollection.RemoveSpan(index, count, check);

            //add to destination collection
            destParent.Collection.AddItems(objectsToMove);

            foreach (TItem objToMove in objectsToMove)
            {
                ((IMonTrackingObjectInternal)objToMove).SetIsMoving(false);
            }
        }




        public static bool IsNumeric(this object value)
        {
            // Tests the boxed runtime type against the built-in numeric types and BigInteger.
            // Null, char, bool and strings give false. A boxed nullable with a value is tested as
            // its underlying type.
            return value is byte ||
                   value is Int16 ||
                   value is Int32 ||
                   value is Int64 ||
                   value is SByte ||
                   value is UInt16 ||
                   value is UInt32 ||
                   value is UInt64 ||
                   value is BigInteger ||
                   value is Decimal ||
                   value is Double ||
                   value is Single;
        }

        public static bool IsInteger(object value)
        {
            // The same test as IsNumeric minus decimal, double and float. A double holding a whole
            // number, such as 3.0, still gives false.
            return value is byte ||
                   value is Int16 ||
                   value is Int32 ||
                   value is Int64 ||
                   value is SByte ||
                   value is UInt16 ||
                   value is UInt32 ||
                   value is UInt64 ||
                   value is BigInteger;
        }

        public static T CreateInstanceHelper<T>(string typeName, object[] arguments, out Type type)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            // Type.GetType resolves assembly-qualified names, or names of types in the calling
            // assembly and the core library. An unresolved name throws ArgumentException. The out
            // parameter is set before that check, so it is null when the exception is thrown.
            type = Type.GetType(typeName);

            if (type == null)
                throw new ArgumentException(string.Format(Resources.Error_Commonl_UnableToFindType, typeName));

            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

            // Constructors are looked up among public and non-public instance ones. A null
            // arguments array becomes an empty one, so the parameterless constructor is chosen.
            return (T)Activator.CreateInstance(type, flags, null, arguments ?? Array.Empty<object>(), null);
        }



        

        #region MonTagManager

        public static int CalculateTagCount(this MonTagManager manager)
        {
            int count = 0;

            // Treats the manager as the root group and sums Tags.Length over it and every nested
            // group in pre-order. Tags on the manager itself are counted.
            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                (IMonTagGroup)manager,
                (x) => x.Groups.Cast<IMonTagGroup>().ToArray(),
                (x) => count += x.Tags.Length);

            return count;
        }

        #endregion

        #region MonDeviceManager

        public static int CalculateDeviceCount(this MonDeviceManager manager)
        {
            int count = 0;

            // Counts every IMonDeviceBase anywhere below the manager, whichever node holds it.
            // Devices nested inside devices or groups are counted as well.
            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                (IMonTrackingObject)manager,
                (x) => x.GetChildItems().ToArray(),
                (x) =>
                {
                    if (x is IMonDeviceBase)
                        count++;
                });

            return count;
        }

        #endregion


        #region TimeSeries

        public static int CalculateTimeSeriesCount(this MonTimeSeriesManager manager)
        {
            int count = 0;

            // Counts every IMonCommonTimeSeries found below the manager, at any depth.
            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                (IMonTrackingObject)manager,
                (x) => x.GetChildItems().ToArray(),
                (x) =>
                {
                    if (x is IMonCommonTimeSeries)
                        count++;
                });

            return count;
        }


        #endregion

        #region GetOrCreateGroup

        public static IMonTagGroup GetOrCreateGroup(this IMonTagGroup group, string path, string separator = ".")
        {
            // Splits the path on the separator, dropping empty segments, and walks down one level
            // per segment. It reuses an existing child with that id and creates one otherwise.
            // "Plant..Line1" gives two levels, "Plant" and "Line1", and an empty path returns the
            // starting group.
            IEnumerable<MonTextId> idsList = path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => new MonTextId(x));

            IMonTagGroup groupIterator = group;
                                         
            foreach (MonTextId textId in idsList)
            {
                // A null Collection is treated as having no children, so the group is created
                // rather than looked up.
                IMonTagGroup existingGroup = ((IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>)groupIterator).Collection?.GetItemById(textId);

                groupIterator = existingGroup ?? groupIterator.CreateGroup(textId);
            }

            return groupIterator;
        }

        public static IMonTimeSeriesGroup GetOrCreateGroup(this IMonTimeSeriesGroup group, string path, string separator = ".")
        {
            // Same walk as the tag-group overload, over time-series groups.
            IEnumerable<MonTextId> idsList = path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => new MonTextId(x));

            IMonTimeSeriesGroup groupIterator = group;

            foreach (MonTextId textId in idsList)
            {
                IMonTimeSeriesGroup existingGroup = ((IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>)groupIterator).Collection?.GetItemById(textId);

                groupIterator = existingGroup ?? groupIterator.CreateGroup(textId);
            }

            return groupIterator;
        }
        
        public static IMonExpressionGroup GetOrCreateGroup(this IMonExpressionGroup group, string path, string separator = ".")
        {
            // Same walk as the tag-group overload, over expression groups.
            IEnumerable<MonTextId> idsList = path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => new MonTextId(x));

            IMonExpressionGroup groupIterator = group;

            foreach (MonTextId textId in idsList)
            {
                IMonExpressionGroup existingGroup = ((IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>)groupIterator).Collection?.GetItemById(textId);

                groupIterator = existingGroup ?? groupIterator.CreateGroup(textId);
            }

            return groupIterator;
        }
        #endregion

        #region CreateDesignPropertyProjection

        public static MonRuntimeSimpleDesignProperty CreateDesignPropertyProjection(this IMonRuntimeObject owner, PropertyInfo propertyInfo)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            // This overload passes null metadata, while the overload below requires it to be
            // non-null.
            return new MonRuntimeSimpleDesignProperty(owner, propertyInfo, null);
        }

        public static MonRuntimeSimpleDesignProperty CreateDesignPropertyProjection(this IMonRuntimeObject owner, PropertyInfo propertyInfo, MonObjectPropertyMetadata metadata)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));
            if (metadata == null)
                throw new ArgumentNullException(nameof(metadata));

            return new MonRuntimeSimpleDesignProperty(owner, propertyInfo, metadata);
        }

        /// <summary>
        /// Projects a property of the creator that is written back to the creator (a design-time
        /// setting); the permissions guard writes, and the converters map the value both ways.
        /// </summary>
        public static MonRuntimeDesigntimeProperty CreateDesigntimePropertyProjection(IMonRuntimeObject owner, PropertyInfo propertyInfo,
            IEnumerable<Enum> accessPermissions = null, Func<object, object> convertTo = null, Func<object, object> convertBack = null)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            return new MonRuntimeDesigntimeProperty(owner, propertyInfo, accessPermissions, convertTo, convertBack);
        }

        public static MonRuntimeStatisticProperty<T> CreateDiagnosticPropertyProjection<T>(this IMonRuntimeObject owner, object target, PropertyInfo propertyInfo)
        {
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            // Only owner and propertyInfo are checked; target is passed on as given.
            return new MonRuntimeStatisticProperty<T>(owner, target, propertyInfo);
        }

        #endregion

        #region GetWeakPoint

        public static MonWeakPathPoint GetWeakPoint(this IMonTrackingObject obj)
        {
            // A weak path point carries only the object's id and type, not a reference to the
            // object.
            return new MonWeakPathPoint(obj.GetId(), obj.ObjectType);
        }

        #endregion

        public static Enum[] GetAcessPermissions(MemberInfo memberInfo)
        {
            // Flattens the permissions of every MonPermissionAttribute on the member into one
            // array. Duplicates across attributes are kept.
            return memberInfo.GetCustomAttributes<MonPermissionAttribute>().SelectMany(x => x.UnwrapPermissions()).ToArray();
        }
        
        public static string GetUniqueObjectKey(Guid serverUid, MonObjectStamp stamp)
        {
            // The key is the 16 GUID bytes followed by the stamp bytes, Base64-encoded. For
            // example, a stamp of 8 bytes gives 24 bytes and a 32-character key. The same stamp on
            // two servers yields different keys.
            byte[] serverUidBytes = serverUid.ToByteArray();
            byte[] stampBytes = stamp.GetBytes();

            byte[] uidBytes = new byte[serverUidBytes.Length + stampBytes.Length];

            Array.Copy(serverUidBytes, 0, uidBytes, 0, serverUidBytes.Length);
            Array.Copy(stampBytes, 0, uidBytes, serverUidBytes.Length, stampBytes.Length);

            return Convert.ToBase64String(uidBytes);
        }

        public static string GetUniqueObjectKey(IMonSummaryTrackingObject obj)
        {
            // Uses the server uid taken from the object's own context.
            return GetUniqueObjectKey(obj.Context.GetServerUid(), obj.Stamp);
        }

        /// <summary>
        /// Compare two values
        /// Their exact types will be matched
        /// If values are not arrays their values will be compared
        /// If arrays are of different length, the method returns <see langword="false"/>
        /// If arrays are of different types, the method returns <see langword="false"/>
        /// If arrays have different elements, the method returns <see langword="false"/>
        /// Types can be:
        /// bool, int32, int64, float, double, string, DateTime, ArrayOf... and etc.
        /// </summary>
        public static bool IsEqualValues(object first, object second)
        {
            // Arrays are compared element by element with Equals, after checking that length and
            // exact array type match. int[]{1} and long[]{1} differ by type. Nested arrays inside
            // elements are compared by Equals, not recursively.
            if (first is Array firstArray)
            {
                if (second is Array secondArray)
                {
                    if (firstArray.Length != secondArray.Length)
                        return false;
                    if (first.GetType() != second.GetType())
                        return false;

                    for (int i = 0; i < firstArray.Length; i++)
                    {
                        var firstValue = firstArray.GetValue(i);
                        var secondValue = secondArray.GetValue(i);
                        // Equals on boxed values also compares types, so element 1 boxed as int is
                        // not equal to 1 boxed as long.
                        if (!Equals(firstValue, secondValue))
                            return false;
                    }

                    return true;
                }
            }

            // Also reached when only one side is an array, in which case Equals gives false unless
            // both are the same reference.
            return Equals(first, second);
        }

        public static MonCsvActionItem<TItem> CreateItemIfNotExist<TItem>(this IMonHierarchicalNode<TItem> target, MonTextId id, Func<MonTextId, TItem> createItem) where TItem : IMonTrackingObject, IMonUniqueObject<MonTextId>
        {
            if (createItem == null)
                throw new ArgumentNullException();

            // The collection is read through the internal interface. A null collection counts as
            // "no item", and createItem is called.
            var collection = ((IMonHierarchicalNodeInternal<MonTextId, TItem>) target).Collection;

            TItem existingItem = default(TItem);
            if (collection != null)
                existingItem = collection.GetItemById(id);

            // The created item is only returned with isNew true. This method does not add it to
            // the collection.
            var isNew = existingItem == null;
            if (existingItem == null)
                existingItem = createItem(id);

            return new MonCsvActionItem<TItem>(existingItem, isNew);
        }

        public static MonClientAccessCategory GetObjectAccessCategory(Type type)
        {
            // Classes are matched by exact type, with no check for derived types. The device and
            // store provider interfaces match any type that implements them, so passing
            // obj.GetType() from the overload below finds those categories too.
            if (type == typeof(MonRole) || type == typeof(MonUser))
                return MonClientAccessCategory.Security;
            if (typeof(IMonDeviceBase).IsAssignableFrom(type))
                return MonClientAccessCategory.Devices;
            if (type == typeof(MonTag))
                return MonClientAccessCategory.Tags;
            if (type == typeof(MonTimeSeries))
                return MonClientAccessCategory.TimeSeries;
            if (typeof(IMonStoreProvider).IsAssignableFrom(type))
                return MonClientAccessCategory.Stores;
            if (type == typeof(MonExpression) || type == typeof(MonModule))
                return MonClientAccessCategory.Scripts;

            // Any other type, such as a group or manager class, throws.
            throw new ArgumentOutOfRangeException(nameof(type));
        }

        public static MonClientAccessCategory GetObjectAccessCategory(this IMonTrackingObject obj)
        {
            return GetObjectAccessCategory(obj.GetType());
        }

        /// <summary>
        /// When a checkbox is visible, this means that a permission represented by this checkbox
        /// can be created at the specified category.
        /// Categories are used to split a configuration tree into several subtrees, because some
        /// entities are treated different (a permission that allows a user to browse a date file
        /// should be not displayed to a user that configures remote SQL store). A clear example is
        /// the security category that doesn't display most of permissions.
        /// </summary>
        public static bool IsVisiblePermission(this MonClientAccessPermissions permissions, MonClientAccessCategory category)
        {
            // The hidden categories are read from the attribute on this permission value.
            var hiddenAtCategories = MonReflectionUtils.GetAttributeValue<MonClientPermissionVisibilityAttribute, MonClientAccessCategory[]>(
                permissions, x => x.HiddenCategories);

            if (hiddenAtCategories == null) // Visible everywhere
                return true;

            return !hiddenAtCategories.Contains(category);
        }

        public static bool TranslateToKeepValue(this IMonCommonDevice device, MonRuntimeValueStatus newStatus)
        {
            bool keepValue = false;

            // Only a bad status consults the device setting. Any other status returns false
            // whatever ActionAfterCommLost holds.
            if(newStatus.IsBad())
            {
                switch (device.ActionAfterCommLost)
                {
                    case MonActionAfterCommLost.ResetTagsToDefaultValue:
                        break;

                    case MonActionAfterCommLost.KeepTagsLastValue:
                        keepValue = true;
                        break;

                    // An unrecognised ActionAfterCommLost value throws, but only when the status
                    // is bad.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return keepValue;
        }

        public static int GetNodeCount<TKey, T>([NotNull] T start) where TKey : MonIdBase where T : IMonHierarchicalNode<T>, IMonUniqueObject<TKey>
        {
            if (start == null)
                throw new ArgumentNullException(nameof(start));

            int count = 0;
            
            // Counts the start node and every descendant node reached through the node collections
            // in pre-order. A null collection marks a leaf.
            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                start,
                (node) => (IEnumerable<T>)((IMonHierarchicalNodeInternal<TKey, T>)node).Collection ?? Array.Empty<T>(),
                (node) => count++);

            return count;
        }

        public static IList<MonConcurrencyCheck> GetHierarchyConcurrencyChecks<TNodeId, TNode, TItemId, TItem>(this TNode start, bool recursive)
            where TNodeId : MonIdBase
            where TNode : IMonUniqueObject<TNodeId>, IMonHierarchicalNode<TNode>, IMonHierarchicalNode<TItem>
            where TItemId : MonIdBase
            where TItem : IMonUniqueObject<TItemId>, IMonTrackingObject
        {
            // Produces one check per node visited, in the same pre-order that GetNodeCount uses,
            // so the recursive array is sized exactly.
            MonConcurrencyCheck[] checks;
            Func<TNode, bool> filter;

            if (!recursive)
            {
                // When not recursive, every node but the start is skipped, so only the start
                // produces a check, which matches the array of one slot.
                filter = (TNode x) => (object)x != (object)start;
                checks = new MonConcurrencyCheck[1];
            }
            else
            {
                filter = null;
                int nodeCount = GetNodeCount<TNodeId, TNode>(start);
                checks = new MonConcurrencyCheck[nodeCount];
            }

            int resultIndex = 0;

            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                start,
                (node) => (IEnumerable<TNode>)((IMonHierarchicalNodeInternal<TNodeId, TNode>)node).Collection ?? Array.Empty<TNode>(),
                (node) =>
                {
                    // Each node is both a node of nodes and a node of items. Here its item
                    // collection, not its child-node collection, supplies the check.
                    IMonObjectCollection<TItemId, TItem> collection = ((IMonHierarchicalNodeInternal<TItemId, TItem>)node).Collection;

                    if (collection != null && collection.Count > 0)
                    {
                        // The check records the last item's position and stamp. For example, a
                        // node holding 3 items gives a check at index 2 with the third item's
                        // stamp, and an empty node gives Skip.
                        checks[resultIndex] = new MonConcurrencyCheck(collection.Count - 1, collection.GetLastItem().Stamp);
                    }
                    else
                    {
                        checks[resultIndex] = MonConcurrencyCheck.Skip;
                    }

                    resultIndex++;
                },
                filter);

            return checks;
        }

        public static MonConcurrencyCheck GetLastConcurrencyCheck<T>(this IList<T> list) where T : IMonTrackingObject
        {
            // A null list and an empty list both yield Skip. Otherwise the check records the last
            // index and the stamp of the last element.
            if (list == null)
                return MonConcurrencyCheck.Skip;

            if (list.Count != 0)
            {
                return new MonConcurrencyCheck(list.Count - 1, list[list.Count - 1].Stamp);
            }
            else
            {
                return MonConcurrencyCheck.Skip;
            }
        }

        public static MonConcurrencyCheck GetLastConcurrencyCheck<TKey, T>(this IMonObjectCollection<TKey, T> container) where T : IMonTrackingObject
        {
            if (container == null)
                return MonConcurrencyCheck.Skip;

            if (container.Count != 0)
            {
                return new MonConcurrencyCheck(container.Count - 1, container.GetLastItem().Stamp);
            }
            else
            {
                return MonConcurrencyCheck.Skip;
            }
        }


        /// <summary>
        /// Checks if a manager should be checked for concurrent access.
        /// Should be used when an item is going to be added or removed from a manager collection.
        /// </summary>
        /// <param name="subject">A manager to validate.</param>
        /// <returns><see langword="true"/> when a concurrency check must be performed.</returns>
        public static bool ShouldConcurrentAccessCheck(this IMonSummaryTrackingObject subject)
        {
            // Returns true for every subject, so callers such as MoveObjectSpanUtils run their
            // concurrency check unconditionally.
            return true;
        }

        public static event EventHandler BeforeAddInterceptorValidated;


        /// <summary>
        /// Validation callback that receives the id about to be added and the target collection.
        /// </summary>
        public delegate void MonIdValidationDelegate<T>(MonTextId id, IMonObjectCollection<MonTextId, T> collection)
            where T : IMonUniqueObject<MonTextId>;

        public static void BeforeAddInterceptorHelper<T1, T2>(T1 item, IMonObjectCollection<MonTextId, T2> collection,
            MonIdValidationDelegate<T2> validate)
            where T1 : IMonUniqueObject<MonTextId>, IMonTrackingObject
            where T2 : IMonUniqueObject<MonTextId>
        {
            // The item must also expose MetaInfo; otherwise this cast throws InvalidCastException.
            MonObjectMetaInfo metaInfo = ((IMonProvideObjectMetaInfo) item).MetaInfo;

            // Validation is skipped only for an unstamped item of Based origin at depth 1 or more.
            // Depth 0 and any stamped item are validated. For example, a new Based item at depth 2
            // is not validated, while one at depth 0 is.
            if (item.Stamp == null && metaInfo.OriginType == MonOriginType.Based)
            {
                if (metaInfo.DepthFromOrigin < 1)
                {
                    validate(item.ID, collection);
                }
            }
            else
            {
                validate(item.ID, collection);
            }
        }

        #region MonObjectType

        /// <summary>
        /// Gets weight to efficiently traverse object hierarchy in order to initialize
        /// objects runtime information.
        /// 
        /// Currently this method, assigns numbers 100 only to objects that have children.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int GetWeight(this MonObjectType type)
        {
            // The four group kinds share weight 100. Every other type, managers included, gets
            // int.MaxValue.
            switch (type)
            {
                case MonObjectType.TagGroup:
                case MonObjectType.DeviceGroup:
                case MonObjectType.TimeSeriesGroup:
                case MonObjectType.ExpressionGroup:
                    return 100;

                default:
                    return int.MaxValue;
            }
        }

        #endregion

        #region Nullable<T>
        /// <summary>
        /// Orders null before any value, and two nulls compare equal. For example, null against 5
        /// gives -1, 5 against null gives 1, and 3 against 5 defers to CompareTo.
        /// </summary>
        public static int NullableComparison<T>(this Nullable<T> a, Nullable<T> b) where T : struct, IComparable<T>
        {
            if (!a.HasValue && !b.HasValue)
                return 0;

            if (!a.HasValue)
                return -1;

            if (!b.HasValue)
                return 1;

            return a.Value.CompareTo(b.Value);
        }
        #endregion

        #region IMonTrackingObject

        public static IMonTrackingObject[] Unwrap(this IMonTrackingObject start)
        {
            // Two passes over the same children: the first counts all descendants in pre-order and
            // the second fills an array of that size. The start node itself is excluded.
            // GetChildItems is enumerated twice, so it must yield the same items and the tree must
            // not change between passes.
            int size = 0;
            var collection = start.GetChildItems();

            foreach (IMonTrackingObject child in collection)
            {
                MonTreeUtils.DepthFirstAction(
                        MonTreeTraversalOrder.PreOrder,
                        child,
                        (node) => node.GetChildItems(),
                        (node) => size++);
            }

            IMonTrackingObject[] result = new IMonTrackingObject[size];

            int index = 0;

            foreach (IMonTrackingObject child in collection)
            {
                MonTreeUtils.DepthFirstAction(
                        MonTreeTraversalOrder.PreOrder,
                        child,
                        (node) => node.GetChildItems(),
                        (node) =>
                        {
                            result[index] = node;
                            index++;
                        });
            }

            return result;
        }

        #endregion

        #region IMonRuntimeDeviceBase

        public static void InitiateExecution(this IMonRuntimeDeviceBase subject, bool inDepth)
        {
            if (inDepth)
            {
                // With inDepth, every linked-device service in the subtree is moved to the Operate
                // stage, parents before children. Otherwise Iterate is used instead of a full
                // traversal.
                subject.TraversalFull<IMonLinkedDeviceActionService>(s => s.DoAction(ld => ld.SetStage(MonMainLoopStage.Operate)), MonTreeTraversalOrder.PreOrder);
            }
            else
            {
                subject.Iterate<IMonLinkedDeviceActionService>(s => s.DoAction(ld => ld.SetStage(MonMainLoopStage.Operate)));
            }
        }



        public static void TerminateExecution(this IMonRuntimeDeviceBase subject, bool inDepth, MonValueStatus status, bool release)
        {
            // Last values are kept only when the status is exactly DisabledStatus. Any other
            // status, such as CancelledStatus, resets them.
            bool keepValue = (status == DisabledStatus);

            if (inDepth)
            {
                subject.TraversalFull<IMonLinkedDeviceActionService>(s => s.DoAction(ld => ld.SetStage(MonMainLoopStage.Stop)), MonTreeTraversalOrder.PreOrder);

                // The order is: stop linked devices, restore device services with the status, push
                // the status into the obtain services, mark communication as lost, and optionally
                // release. Statuses are converted by a plain numeric cast to the runtime status
                // type.
                subject.TraversalFull<IMonDeviceServiceBase>(s => s.Restore((MonRuntimeValueStatus)status), MonTreeTraversalOrder.PreOrder);
                subject.TraversalFull<IMonObtainServiceBase>(s => s.ChangeStates((MonRuntimeValueStatus)status, null, MonUpdateStatusLevel.Anyway, keepValue), MonTreeTraversalOrder.PreOrder);
                subject.TraversalFull<IMonDiagnosticService>(s => s.SetCommunicationState(false), MonTreeTraversalOrder.PreOrder);

                // Release runs in post-order, so children are released before their parents.
                if (release)
                    subject.TraversalFull<IMonReleasingService>(s => s.Release(), MonTreeTraversalOrder.PostOrder);
            }
            else
            {
                subject.Iterate<IMonLinkedDeviceActionService>(s => s.DoAction(ld => ld.SetStage(MonMainLoopStage.Stop)));

                subject.Iterate<IMonDeviceServiceBase>(s => s.Restore((MonRuntimeValueStatus)status));

                // Without depth, the obtain and diagnostic services are reached directly through
                // the subject's own properties rather than through traversal.
                subject.ObtainService.ChangeStates((MonRuntimeValueStatus)status, null, MonUpdateStatusLevel.Anyway, keepValue);
                subject.DiagnosticService.SetCommunicationState(false);

                if (release)
                    subject.Iterate<IMonReleasingService>(s => s.Release());
            }
        }

        #endregion

        #region IML_TPL

        public static void RunAndForget(Func<System.Threading.Tasks.Task> action)
        {
            // The returned task is discarded, so the caller neither waits for it nor sees
            // exceptions thrown by the action.
            System.Threading.Tasks.Task.Run(action);
        }
        
        #endregion

        public static Opc.Ua.StatusCode ToOpcStatus(this MonValueStatus status)
        {
            // Both conversions are plain numeric casts, so the enum values are used as OPC UA
            // status codes unchanged, and a round trip keeps the value.
            return new Opc.Ua.StatusCode((uint)status);
        }

        public static MonValueStatus FromOpcStatus(this Opc.Ua.StatusCode status)
        {
            return (MonValueStatus)status.Code;
        }
        
        public static bool IsRunning(this MonMainLoopStage stage)
        {
            // Connect, Reconnect, Operate and Disconnect count as running. Every other stage, Stop
            // included, returns false.
            switch (stage)
            {
                case MonMainLoopStage.Connect:
                case MonMainLoopStage.Reconnect:
                case MonMainLoopStage.Operate:
                case MonMainLoopStage.Disconnect:
                    return true;

                default:
                    return false;
            }
        }
        
    }
}
