namespace Briretec.Mos.Core.Scripts
{
    using Newtonsoft.Json;
    using ObjectModel;

    public sealed class MonDataTriggerPrototype : MonExpressionTriggerPrototype<MonDataTrigger>
    {
        internal MonDataTriggerPrototype(MonDataTrigger original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // The source path is captured only in Deep mode, the mode copies are made in; in other
            // modes Path stays null unless set by deserialization.
            if (settings.Mode == MonPrototypeMode.Deep)
            {
                Path = MonPathUtils.GetObjectWeakPath(original.Source);
            }
        }

        [JsonConstructor]
        private MonDataTriggerPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonWeakPath path)
            : base(originalId, childPrototypes, settings)
        {
            Path = path;
        }

        protected override MonDataTrigger CreateObject(MonExpression owner, MonTextId newId, MonInstanceOptions options)
        {
            // newId is passed, so the created trigger receives the requested
            // identifier.
            return owner.AddDataTriggerInternal(newId, Path, options);
        }

        public MonWeakPath Path { get; private set; }
    }
}
