using Briretec.Mos.Core.DataTypes;
namespace Briretec.Mos.Devices.S7.Addresses
{
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.DataAddress;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Tags;
    using Newtonsoft.Json;

    /// <summary>
    /// Prototype that creates output-area addresses. The public constructor starts from Word with
    /// an empty child prototype list.
    /// </summary>
    public class MonS7OutputAddressPrototype : MonS7DataAddressPrototype
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonS7OutputAddressPrototype"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public MonS7OutputAddressPrototype(MonPrototypeSettings settings)
                : base(new IMonObjectPrototype[0], settings, Core.DataTypes.MonDataType.Word)
        {
        }

        /// <summary>
        /// Builds a prototype from an existing output address. GetKnownPrototype uses this to
        /// reproduce the address with its settings.
        /// </summary>
        internal MonS7OutputAddressPrototype(MonS7DataAddress original, MonPrototypeSettings settings)
                : base(original, settings)
        {
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor on deserialization. Renaming its parameters would
        /// stop the stored values from binding.
        /// </summary>
        [JsonConstructor]
        #pragma warning disable CA1801 // Review unused parameters
        private MonS7OutputAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, Core.DataTypes.MonDataType dataType)
                #pragma warning restore CA1801 // Review unused parameters
                : base(childPrototypes, settings, dataType)
        {
        }

        /// <summary>
        /// Creates new instance of the object.
        /// </summary>
        /// <param name="owner">The parent of the object.</param>
        /// <param name="newId">The new single id.</param>
        /// <param name="options">The instance options.</param>
        /// <returns>The new data address.</returns>
        protected override MonS7DataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The new address shares the owning tag's context.
            var result = new MonS7OutputAddress(owner.Context, options);

            // The tag receives both the address and the data type held by this prototype.
            owner.SetDataAddressCore(result, this.DataType);

            return result;
        }
    }

    public partial class MonS7OutputAddress : MonS7DataAddress
    {
        /// <summary>
        /// Creates the address in the given context; the prototype then sets the values it carries.
        /// </summary>
        internal MonS7OutputAddress(IMonContext context, MonInstanceOptions options)
            : base(context, options)
        {
        }

        /// <summary>
        /// Restores the address from its stored stamp and data type.
        /// </summary>
        private MonS7OutputAddress(MonObjectStamp stamp, MonDataType dataType)
            : base(stamp, dataType)
        {
        }

         /// <summary>
         /// Lets an existing output address be turned back into a prototype with the same settings.
         /// </summary>
         public override MonS7DataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonS7OutputAddressPrototype(this, settings);

         /// <summary>
         /// Outputs are writable, so tags on this address accept writes.
         /// </summary>
         public override bool IsReadOnly => false;
    }
}
