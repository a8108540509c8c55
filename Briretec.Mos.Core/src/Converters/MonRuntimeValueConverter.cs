/*
 * Runtime converter base that applies one conversion to a single value or to every element of an
 * array. Convert and ConvertBack both check for an array first: they fill a new array of the
 * subclass's chosen element type with per-element results. Any other value goes straight to the
 * subclass's ConvertCore or ConvertBackCore. Subclasses supply the array factory, both directions
 * and the resulting data type.
 */
using System;

using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Converters
{
    /// <summary>
    /// Runtime side of a value converter, created by its IMonValueConverter and typed by its
    /// prototype.
    /// </summary>
    public abstract class MonRuntimeValueConverter<TPrototype> : MonRuntimeObject<
        IMonValueConverter, TPrototype, MonRuntimeInfo>, IMonRuntimeValueConverter
        where TPrototype : IMonValueConverterPrototype
    {
        internal MonRuntimeValueConverter(IMonValueConverter creator)
            : base(creator)
        {
        }

        /// <summary>
        /// Starting and stopping need no work at this level, so both lifecycle hooks are empty.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        public object Convert(object value)
        {
            // Any Array, including an empty one, takes the element-wise path; a length-0 source
            // gives a length-0 result without calling ConvertCore.
            if (value is Array srcArr)
            {
                // The result array comes from the subclass, so its element type can differ from
                // the source's; each converted element must fit that type or SetValue throws.
                var destArr = CreateTypedArray(srcArr.Length);
                for (var i = 0; i < srcArr.Length; i++)
                {
                    destArr.SetValue(ConvertCore(srcArr.GetValue(i)), i);
                }

                return destArr;
            }

            return ConvertCore(value);
        }

        public object ConvertBack(object value)
        {
            if (value is Array srcArr)
            {
                // Same element-wise path as Convert, so a round trip through both directions keeps
                // the array length.
                var destArr = CreateTypedArray(srcArr.Length);
                for (var i = 0; i < srcArr.Length; i++)
                {
                    destArr.SetValue(ConvertBackCore(srcArr.GetValue(i)), i);
                }

                return destArr;
            }

            return ConvertBackCore(value);
        }

        /// <summary>
        /// Must return an array of exactly the requested length, because both loops write indexes 0
        /// to length-1.
        /// </summary>
        protected abstract Array CreateTypedArray(int length);

        protected abstract object ConvertCore(object val);

        protected abstract object ConvertBackCore(object val);

        /// <summary>
        /// Reports the data type values will have after conversion, given the type they had before.
        /// </summary>
        public abstract MonDataType GetDataType(MonDataType sourceDataType);
    }
}
