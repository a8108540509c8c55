using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///     Provides a querying interface.
	/// </summary>
	/// <typeparam name="THandle">The result of columnar address matching.</typeparam>
	public interface IMonDataReader<THandle> : IDisposable
	{
		/// <summary>
		///     Gets the string at the specified location.
		/// </summary>
		/// <param name="columnName">Either the column name or JPath.</param>
		/// <param name="value">Either the string value or null.</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetString(string columnName, out string value);

		/// <summary>
		///     Gets the long at the specified location.
		/// </summary>
		/// <param name="columnName">Either the column name of JPath.</param>
		/// <param name="value">Either the long value or null.</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetLong(string columnName, out long? value);

		/// <summary>
		///     Gets the boolean at the specified location.
		/// </summary>
		/// <param name="columnName">Either the column name of JPath.</param>
		/// <param name="value">Either the boolean value or null.</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetBoolean(string columnName, out bool? value);

		/// <summary>
		///     Gets the status value at the specified location.
		/// </summary>
		/// <param name="path">The path to query.</param>
		/// <param name="result">The value status or null.</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetStatus(string path, out MonValueStatus? result);

		/// <summary>
		///     Gets the value represented by the optional data type at the specified location.
		/// </summary>
		/// <param name="path">The path to query.</param>
		/// <param name="dataType">The data type.</param>
		/// <param name="sourceIndex">The source index.</param>
		/// <param name="value">The resulting value.</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetValue(string path, MonDataType dataType, int sourceIndex, out object value);

		/// <summary>
		///     Gets the timestamp at the specified location.
		/// </summary>
		/// <param name="path">The path to query.</param>
		/// <param name="options">The options.</param>
		/// <param name="sourceTimeZone">Source Time Zone</param>
		/// <param name="dateTime">Resultant DateTime in UTC</param>
		/// <returns>True if the cast was successful, otherwise false.</returns>
		bool TryGetUtcTimestamp(string path, MonTimestampOptions options, TimeZoneInfo sourceTimeZone,
			out DateTime dateTime);

		/// <summary>
		///     Selects the tokens described by the <see cref="IMonCommonPathDataAddress" />, transforming the column/path
		///     component.
		/// </summary>
		/// <param name="pathAddress">The address.</param>
		void SelectTokens(IMonCommonPathDataAddress pathAddress);

		/// <summary>
		///     Moves to the next token if it is available, otherwise ignores the request.
		/// </summary>
		bool MoveNextToken();

		/// <summary>
		///     Gets the data values described by the provided paths and usages.
		/// </summary>
		/// <param name="valuePath">The value path.</param>
		/// <param name="statusUsage">The status usage.</param>
		/// <param name="statusPath">The status path.</param>
		/// <param name="timestampUsage">The timestamp usage.</param>
		/// <param name="timestampPath">The timestamp path.</param>
		/// <returns>A non-null enumeration of values.</returns>
		IEnumerable GetValues(string valuePath, MonStatusUsage statusUsage, string statusPath,
		MonTimestampUsage timestampUsage, string timestampPath);

		/// <summary>
		///     Gets the data row enumerable.
		/// </summary>
		/// <param name="cancellationToken">
		///     The cancellation token that can be used to cancel an on-going operation if it is
		///     supported.
		/// </param>
		/// <returns>The enumerable</returns>
		IEnumerable<MonReaderDataRow> GetDataRows(CancellationToken cancellationToken);

		/// <summary>
		///     Provides enumerable access to address matches with the given predicate.
		/// </summary>
		/// <param name="skipWhenTrue">Called when evaluating <typeparamref name="THandle" />'d addresses.</param>
		/// <returns>A non-null enumeration of addresses.</returns>
		IEnumerable<(IMonColumnarAddressPrototype Address, int Index, THandle Handle)>
			MatchAddresses(Func<THandle, bool> skipWhenTrue);

		/// <summary>
		///     Attempts to read the item asynchronously.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="query">The query to use.</param>
		/// <param name="outputParameters">The output parameters.</param>
		/// <param name="cancellationToken">A cancellation token signaling a stop.</param>
		/// <returns>Completion of the operation.</returns>
		Task<MonBeginReadResult> BeginReadAsync(IMonRuntimeDeviceBase owner,
			StringBuilder query, IEnumerable<IMonTemplateOutputParameter> outputParameters,
			CancellationToken cancellationToken);
	}
}
