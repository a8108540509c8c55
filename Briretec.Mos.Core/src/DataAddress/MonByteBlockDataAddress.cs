using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using NotNullAttribute = Briretec.Mos.Core.Annotations.NotNullAttribute;

namespace Briretec.Mos.Core.DataAddress
{
    using DataModel.Buffer;

    /// <summary>
    /// Represents the base class for a plain byte-based data address that can also work with a 
    /// sequence of addresses.
    /// </summary>
    /// <typeparam name="TPrototype">The type of the prototype.</typeparam>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public abstract class MonByteBlockDataAddress<TPrototype> :
        MonDataAddress<TPrototype>,
        IMonByteBlockDataAddress
        where TPrototype : IMonDataAddressPrototype
    {
        /// <summary>
        /// The header for the start address
        /// </summary>
        public const string START_ADDRESS_ALIAS = "SA";

        /// <summary>
        /// The header for the number of elements
        /// </summary>
        public const string NUMBER_OF_ELEMENTS_ALIAS = "NoE";

        /// <summary>
        /// Default number of elements if not specified.
        /// </summary>
        public const int DEFAULT_NUMBER_OF_ELEMENTS = 1;

        /// <summary>
        /// Number of elements display name
        /// </summary>
        public const string NUMBER_OF_ELEMENTS_DISPLAY_NAME = "Number of elements";

        /// <summary>
        /// Bit index display name
        /// </summary>
        public const string BIT_INDEX_DISPLAY_NAME = "Bit index";
        /// <summary>
        /// Initializes a new instance of the <see cref="MonByteBlockDataAddress{TPrototype}"/> 
        /// class.
        /// </summary>
        /// <param name="context">The context, usually the engine.</param>
        /// <param name="dataType">The data type of the address.</param>
        /// <param name="options">The object instantiation options.</param>
        protected MonByteBlockDataAddress(
            [NotNull] IMonContext context,
            MonDataType dataType,
            MonInstanceOptions options) : base(context, dataType, options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonByteBlockDataAddress{TPrototype}"/> 
        /// class.
        /// </summary>
        /// <param name="stamp">The object stamp.</param>
        /// <param name="dataType">The data type of the address.</param>
        protected MonByteBlockDataAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }
        /// <inheritdoc />
        public override int CompareTo(IMonDataAddressBase other)
        {
            // Only addresses of exactly this generic type are compared field by field; any other
            // address, and ties on all three fields, fall through to the base ordering.
            if (other is MonByteBlockDataAddress<TPrototype> dataAddress)
            {
                // Start address is the primary sort key, so addresses order by their position in
                // device memory before anything else.
                var compare = StartAddress.CompareTo(dataAddress.StartAddress);
                if (compare != 0)
                {
                    return compare;
                }

                // Data type names are compared ignoring case, so "Int16" and "INT16" do not split
                // the ordering at this step.
                compare = string.Compare(
                    DataType.Name, dataAddress.DataType.Name, StringComparison.OrdinalIgnoreCase);
                if (compare != 0)
                {
                    return compare;
                }

                // Element count breaks ties last, so two blocks at the same start with the same
                // type sort shorter first, e.g. 2 before 10.
                compare = NumberOfElements.CompareTo(dataAddress.NumberOfElements);
                if (compare != 0)
                {
                    return compare;
                }
            }

            // Reached when every field matches or the other address is a different kind, keeping
            // the ordering total.
            return base.CompareTo(other);
        }

        /// <inheritdoc />
        public override string DisplayText
        {
            get
            {
                // Arrays and variable-size types show the element count; a fixed single value
                // omits it, since the count adds nothing to the text.
                if (DataType.IsArray || DataType.HasVariableSize)
                {
                    return string.Format(Resources.MonRangeDataAddress_DisplayTextArrayFormat,
                                         StartAddress, NumberOfElements, DataType);
                }

                return string.Format(Resources.MonRangeDataAddress_DisplayTextOneElementFormat,
                                     StartAddress, DataType);
            }
        }
        
        /// <summary>
        /// Start address of the OPC item as required by the server.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Start address")]
        [JsonProperty(START_ADDRESS_ALIAS)]
        public virtual uint StartAddress
        {
            get => _startAddress;
            set => _startAddress = value;
        }

        /// <summary>
        /// The number of elements that are contained within
        /// this range data address.
        /// The class MonDataValueContainer allocates the necessary amount of bytes
        /// in its internal buffer.
        /// </summary>
        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName(NUMBER_OF_ELEMENTS_DISPLAY_NAME)]
        [JsonProperty(NUMBER_OF_ELEMENTS_ALIAS)]
        [MonIntGreaterThanValidation(FieldName = NUMBER_OF_ELEMENTS_DISPLAY_NAME, Second = 1L, Strict = false)]
        public virtual uint NumberOfElements
        {
            // The accessors stay plain field reads and writes; permission, validation and change
            // tracking come from the attributes and aspect settings on the property and field.
            get => _numberOfElements;
            set => _numberOfElements = value;
        }

        /// <summary>
        /// Links the field to StartAddress so aspect handling of a write is reported against that
        /// property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(StartAddress)})]
        private uint _startAddress;

        /// <summary>
        /// Starts at one to match DEFAULT_NUMBER_OF_ELEMENTS and the minimum of one enforced by the
        /// validation on NumberOfElements, so a new address is valid before any value is set.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(NumberOfElements)})]
        private uint _numberOfElements = 1;
    }
}
