/*
 * Provides the shared prototype logic for path-based REST data addresses. A prototype holds the
 * main, value, status and timestamp paths. It copies them from a live address when snapshotting
 * and writes them back onto a new address in Fill. It also adds them, with PathType, to equality
 * and hashing, so two prototypes that differ in any path, or in path kind, compare unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class MonPathDataAddressPrototype<TObject> : MonSpecificConnectorAddressPrototype<TObject>, IMonPathDataAddressPrototype
        where TObject : IMonPathDataAddress
    {
        public abstract MonPathAddressType PathType { get; }

        /// <summary>
        /// This snapshot constructor copies all four paths, so the prototype reflects the address
        /// at the moment it was captured.
        /// </summary>
        protected MonPathDataAddressPrototype(TObject original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            Path = original.Path;
            ValuePath = original.ValuePath;
            StatusPath = original.StatusPath;
            TimestampPath = original.TimestampPath;
        }

        /// <summary>
        /// No paths are assigned here; they stay null until set through the properties.
        /// </summary>
        protected MonPathDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        { }

        /// <summary>
        /// This is sealed, so every path-based prototype reports the Rest connector, whatever its
        /// path kind.
        /// </summary>
        public sealed override MonConnectorType ConnectorType => MonConnectorType.Rest;

        /// <summary>
        /// The base state is filled first, then the four paths are copied onto the new object. This
        /// mirrors the snapshot constructor, so a round trip keeps the paths.
        /// </summary>
        protected override void Fill(TObject newObject)
        {
            base.Fill(newObject);
            newObject.Path = Path;
            newObject.ValuePath = ValuePath;
            newObject.StatusPath = StatusPath;
            newObject.TimestampPath = TimestampPath;
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // Paths are compared with ordinal comparison, which is case-sensitive and
            // culture-independent. For example, "$.Value" and "$.value" make two prototypes
            // unequal, and PathType separates JSON from XML prototypes.
            trigger.Cast<MonPathDataAddressPrototype<TObject>>(this, prot)
                .ShouldFalseWhen(o => o.PathType)
                .ShouldFalseWhen((f, s) => String.Equals(f.Path, s.Path, StringComparison.Ordinal))
                .ShouldFalseWhen((f, s) => String.Equals(f.ValuePath, s.ValuePath, StringComparison.Ordinal))
                .ShouldFalseWhen((f, s) => String.Equals(f.StatusPath, s.StatusPath, StringComparison.Ordinal))
                .ShouldFalseWhen((f, s) => String.Equals(f.TimestampPath, s.TimestampPath, StringComparison.Ordinal));
        }

        /// <summary>
        /// This must add the same members that EqualsCore compares, so prototypes that are equal
        /// also hash alike.
        /// </summary>
        protected override void GetHashCodeCore(IList<Object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(PathType);
            objects.Add(Path);
            objects.Add(ValuePath);
            objects.Add(StatusPath);
            objects.Add(TimestampPath);
        }

        /// <summary>
        /// Display text for both the JSON and the XML prototype comes from one static helper,
        /// closed over the JSON prototype type.
        /// </summary>
        public override String ToString() => MonPathDataAddress<MonJsonPathDataAddressPrototype>.ToDisplayText(this);

        [Child]
        public String Path { get; set; }

        [Child]
        public String ValuePath { get; set; }

        [Child]
        public String StatusPath { get; set; }

        [Child]
        public String TimestampPath { get; set; }
    }
}
