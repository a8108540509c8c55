/*
 * Internal list contract with two kinds of edits. The Just* members change items directly, while
 * InsertOne and RemoveOne also take an operation and lists to record into. Lookups work by id or
 * by stamp.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Newtonsoft.Json;
using PostSharp.Patterns.Contracts;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Briretec.Mos.Core.Transactions
{
    internal interface IMonTrackingCollectionInternal : IList
    {
        void JustInsert(int index, object item);
        void JustAdd(object item);
        bool JustRemove(object item, out int index);
        bool TryGetValue(MonIdBase id, out object item);

        void InsertOne(int index, object item, MonOperationBase op, IList opItems);
        /// <summary>
        /// Takes separate lists for the removed items and their indices along with the operation.
        /// </summary>
        bool RemoveOne(object item, out int index, MonOperationBase op, IList opList, IList opIndices);
        bool TryGetValue(MonObjectStamp stamp, out IMonTrackingObject obj);

        object[] UnknownItems { get; }
        IMonTrackingHelper UnknownOwner { get; }
        bool NotifycationSuspended { get; }
    }
}
