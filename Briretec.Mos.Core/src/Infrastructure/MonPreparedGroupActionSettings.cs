/*
 * Base for prepared settings: it wraps group action settings, which must not be null, and offers a
 * Prepare hook that takes a context and does nothing by default.
 */
using System;

namespace Briretec.Mos.Core.Infrastructure
{
	public abstract class MonPreparedGroupActionSettings<TSettings> : IMonPreparedGroupActionSettings<TSettings>
	{
		protected MonPreparedGroupActionSettings(TSettings settings)
		{
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			Settings = settings;
		}

		public virtual void Prepare(IMonContext context) { }

		public TSettings Settings { get; }
	}
}
