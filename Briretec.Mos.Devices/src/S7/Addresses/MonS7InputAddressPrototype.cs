namespace Briretec.Mos.Devices.S7.Addresses
{
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.DataAddress;
    using Briretec.Mos.Core.DataTypes;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Tags;
    using Newtonsoft.Json;

    /// <summary>
    /// Prototype that creates input-area addresses for tags. It either carries a data type of its
    /// own or copies the settings of an existing address.
    /// </summary>
    public class MonS7InputAddressPrototype : MonS7DataAddressPrototype
    {
        /// <summary>
        /// Builds a prototype from an existing address. This lets an address be re-created with the
        /// same settings.
        /// </summary>
        internal MonS7InputAddressPrototype(MonS7DataAddress original, MonPrototypeSettings settings)
                : base(original, settings)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonS7InputAddressPrototype"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public MonS7InputAddressPrototype(MonPrototypeSettings settings)
                : base(new IMonObjectPrototype[0], settings, MonDataType.Word)
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing, so the parameter names must
        /// match the serialized property names.
        /// </summary>
        [JsonConstructor]
        #pragma warning disable CA1801 // Review unused parameters
        private MonS7InputAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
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
            // The address is created in the owning tag's context. This lets it live in the same
            // object model as its tag.
            var result = new MonS7InputAddress(owner.Context, options);

            // Attaches the address to the tag together with the prototype's data type, which is
            // Word unless set otherwise.
            owner.SetDataAddressCore(result, this.DataType);

            return result;
        }
    }
}
