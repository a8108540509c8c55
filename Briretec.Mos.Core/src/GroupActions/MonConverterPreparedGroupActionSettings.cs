/*
 * Prepared converter settings: they narrow TSettings to converter and client-permission settings
 * and add no data or steps beyond the base class.
 */
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.Infrastructure;

namespace Briretec.Mos.Core.GroupActions
{
    public class MonConverterPreparedGroupActionSettings<TSettings> : MonClientPermissionPreparedGroupActionSettings<TSettings> where TSettings : IMonValueConverterGroupActionSettings, IMonClientPermissionGroupActionSettings
    {
        public MonConverterPreparedGroupActionSettings(TSettings settings) : base(settings)
        {
        }
    }
}
