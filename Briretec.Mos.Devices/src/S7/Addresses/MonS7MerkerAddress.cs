using Briretec.Mos.Core.DataTypes;
namespace Briretec.Mos.Devices.S7.Addresses
{
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.ObjectModel;
    using Newtonsoft.Json;

    /// <summary>
    /// Prototype that creates marker (memory flag) addresses. New prototypes default to Word with
    /// no child prototypes.
    /// </summary>
    public class MonS7MerkerAddressPrototype : MonS7DataAddressPrototype
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonS7MerkerAddressPrototype"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public MonS7MerkerAddressPrototype(MonPrototypeSettings settings)
                : base(new IMonObjectPrototype[0], settings, Core.DataTypes.MonDataType.Word)
        {
        }

        /// <summary>
        /// Copy path used by GetKnownPrototype to rebuild a prototype from a live address.
        /// </summary>
        internal MonS7MerkerAddressPrototype(MonS7DataAddress original, MonPrototypeSettings settings)
                : base(original, settings)
        {
        }

        /// <summary>
        /// Deserialization entry point for Newtonsoft.Json. The parameter names must match the
        /// stored property names.
        /// </summary>
        [JsonConstructor]
        #pragma warning disable CA1801 // Review unused parameters
        private MonS7MerkerAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, Core.DataTypes.MonDataType dataType)
                #pragma warning restore CA1801 // Review unused parameters
                : base(childPrototypes, settings, dataType)
        {
        }

        protected override MonS7DataAddress CreateObject(Core.Tags.MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            // Created in the owner's context, then bound to the tag with this prototype's data
            // type.
            var result = new MonS7MerkerAddress(owner.Context, options);

            owner.SetDataAddressCore(result, this.DataType);

            return result;
        }
    }

    public partial class MonS7MerkerAddress : MonS7DataAddress
    {
        /// <summary>
        /// Creates the address in the given context; the prototype then sets the values it carries.
        /// </summary>
        internal MonS7MerkerAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// Restores the address from its stored stamp and data type.
        /// </summary>
        private MonS7MerkerAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

         /// <summary>
         /// Returns a prototype that reproduces this marker address.
         /// </summary>
         public override MonS7DataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonS7MerkerAddressPrototype(this, settings);

         /// <summary>
         /// Marker memory can be written as well as read.
         /// </summary>
         public override bool IsReadOnly => false;
    }
}
