/*
 * Base prototype for the data addresses of tags. It holds a data type and a prohibited flag copied
 * from an existing address, or a data type given together with child prototypes, and Fill writes
 * the data type onto a new object. Equality is by value: Equals hands a trigger to EqualsCore and
 * GetHashCode collects values through GetHashCodeCore. Derived classes extend both in step, so
 * prototypes that compare equal also hash alike. PropertyChanged is raised only where a setter
 * calls OnPropertyChanged.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Briretec.Mos.Core.DataAddress
{
    public abstract class MonDataAddressPrototype<TAddress> :
        MonObjectPrototype<MonTag, TAddress, MonSingleId>, IMonDataAddressPrototype where TAddress : IMonDataAddressBase
    {
        protected MonDataAddressPrototype(TAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            DataType = original.DataType;
            IsProhibited = original.IsProhibited;
        }

        /// <summary>
        /// IsProhibited is not set here and stays false.
        /// </summary>
        protected MonDataAddressPrototype(IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings, MonDataType dataType)
                : base(MonSingleId.Id, childPrototypes, settings)
        {
            DataType = dataType;
        }

        protected override void Fill(TAddress newObject)
        {
            base.Fill(newObject);
            newObject.DataType = DataType;
        }

        public abstract MonAddressReadModes SupportedReadModes { get; }

        public abstract MonAddressWriteModes SupportedWriteModes { get; }

        public const string DATA_TYPE_DISPLAY_NAME = "Data type";

        #region DATA TYPE

        MonDataType _dataType;

        [MonNotNullValidation(FieldName = DATA_TYPE_DISPLAY_NAME)]
        public virtual MonDataType DataType
        {
            get { return _dataType; }
            set
            {
                _dataType = value;
            }
        }

        #endregion DATA TYPE

        public bool IsProhibited { get; }

        protected virtual void GetHashCodeCore(IList<object> objects)
        {
            objects.Add(DataType);
        }

        protected virtual void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            trigger.TurnOffIf(() => DataType != prot.DataType);
        }

        /// <summary>
        /// Anything that is not an IMonDataAddressPrototype, null included, is unequal before the
        /// reference check.
        /// </summary>
        public override bool Equals(object obj)
        {
            var prot = obj as IMonDataAddressPrototype;
            if (prot == null) return false;

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var trigger = new MonImmutableFalse();

            // Each EqualsCore override adds its checks to the same trigger, and the trigger's
            // Value then gives the result.
            EqualsCore(prot, trigger);

            return trigger.Value;
        }

        public override int GetHashCode()
        {
            var objects = new List<object>();
            GetHashCodeCore(objects);

            return BriretecUtils.GetCustomHashCode(objects);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, such as StartAddress from
        /// its setter.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
