/*
 * Carries the outcome of a decomposition: slot items still to be placed and subjects that are
 * gone. Null arguments become empty arrays, so both properties always return a list.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;

namespace Briretec.Mos.Core.DataModel.Composer
{
    /// <summary>
    /// Result of Decomposition
    /// </summary>
    /// <typeparam name="TSubject"></typeparam>
    /// <typeparam name="TSerialized"></typeparam>
    public class MonDecompositionResult<TSubject, TSerialized>
        where TSubject : IMonSlotIndexHolder
    {
        public MonDecompositionResult(IList<MonSlotItem<TSubject, TSerialized>> newObjects, IList<TSubject>? deadObjects)
        {
            // Empty arrays are fixed-size lists, so Add on a defaulted property throws
            // NotSupportedException.
            Objects = newObjects ?? Array.Empty<MonSlotItem<TSubject, TSerialized>>();
            IList<TSubject> dead = deadObjects ?? Array.Empty<TSubject>();
            DeadObjects = dead;
        }

        public IList<MonSlotItem<TSubject, TSerialized>> Objects { get; }

        public IList<TSubject> DeadObjects { get; }
    }
}
