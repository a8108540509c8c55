/*
 * Prepared settings restricted to client permission settings; the base constructor rejects null
 * settings and keeps them in Settings.
 */
using Briretec.Mos.Core.Infrastructure;

namespace Briretec.Mos.Core.GroupActions
{
	public class MonClientPermissionPreparedGroupActionSettings<TSettings> : MonPreparedGroupActionSettings<TSettings> where TSettings : IMonClientPermissionGroupActionSettings
	{
		public MonClientPermissionPreparedGroupActionSettings(TSettings settings) : base(settings) { }
	}
}
