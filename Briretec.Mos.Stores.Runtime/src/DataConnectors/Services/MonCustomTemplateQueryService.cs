/*
 * Supplies query template text for custom query template devices straight from the device
 * prototype, and decides when cached data goes stale. The template is dropped when the Template
 * string changes. Entries are dropped when the saved connector reports a difference or, failing
 * that, when the saved channel does.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonCustomTemplateQueryService : MonRequesterQueryService<IMonCustomQueryTemplatePrototype>
    {
        public MonCustomTemplateQueryService(IMonRuntimeDevice<IMonCustomQueryTemplatePrototype> owner)
            : base(owner)
        {
        }

        protected override void ShouldDropCacheCore
        (
            IMonAbstractConnectorChannelPrototype savedChannel,
            IMonCustomQueryTemplatePrototype savedConnector,
            out bool dropTemplate,
            out bool dropEntries
        )
        {
            dropTemplate = this.CyclePrototype.Template != savedConnector.Template;

            dropEntries = savedConnector.ShouldDropEntry(this.CyclePrototype);

            if (!dropEntries)
            {
                IMonAbstractConnectorChannelPrototype currentChannel = Owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>();
                dropEntries = savedChannel.ShouldDropEntry(currentChannel);
            }
        }

        /// <summary>
        /// The operation argument is ignored, so every operation gets the same Template text.
        /// </summary>
        protected override string GetTemplateText(IMonCustomQueryTemplatePrototype proto, string operation)
            => proto.Template;
    }
}
