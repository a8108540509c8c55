using System;
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Core.Devices.Runtime.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///     Provides access to operations surrounding query construction, parsing and optimization.
	/// </summary>
	public interface IMonRequesterQueryService : IMonDeviceServiceBase
	{
		/// <summary>
		///     Raised when a columnar query is changed.
		/// </summary>
		event EventHandler<MonColumnarQueryUpdatedArgs> ColumnarQueryUpdated;

		/// <summary>
		///		Removes an item from the query cache
		/// </summary>
		/// <param name="origin">Origin of item to remove.</param>
		/// <param name="operation">Operation of item to remove.</param>
		void RemoveEntryFromCache(object origin, string operation);

		/// <summary>
		///     Gets an existing entry from the cache matching the provided cache object and stage information,
		///     or adds a new entry if <paramref name="cacheEntry" /> is set to <see langword="true" />.
		/// </summary>
		/// <param name="cacheOrigin">The entry in the cache to query.</param>
		/// <param name="options">The query options.</param>
		/// <param name="stageInfo">The stage information.</param>
		/// <param name="cacheEntry">A value indicating whether to cache the constructed query.</param>
		/// <param name="refreshQuery">
		///     Always call into the parameter to get the values. If false, this will be a cached version and won't change with
		///     parameter changes
		/// </param>
		/// <returns>A value tuple containing the resulting query and output parameters.</returns>
		(StringBuilder builder, IEnumerable<IMonTemplateOutputParameter> parameters) GetOrAddQueryText(
			object cacheOrigin,
			MonQueryOptionsBase options, MonStageInfo stageInfo, bool cacheEntry, bool refreshQuery);
	}
}
