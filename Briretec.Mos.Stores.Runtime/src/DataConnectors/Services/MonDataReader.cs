/*
 * Abstract bases for readers that expose typed column values, status and timestamps from a data
 * source, and pick which columnar address prototypes (each paired with a handle) match the current
 * row. The base class records a stage whenever SelectTokens (Xml or Json) or GetDataRows
 * (Columnar) is called. MatchAddresses walks the source pairs in order and defers each match test
 * to the subclass. The columnar subclass steps through records, keeps one cached match result per
 * source position, and clears those results only when the watched column values change from the
 * previous record. Match results therefore reflect whichever record is current when MatchAddresses
 * is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MoreLinq;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	public abstract class MonDataReader<THandle> : IMonDataReader<THandle>
	{
		/// <summary>
		/// The position of each pair is used as its index into subclass caches, so this sequence is
		/// enumerated several times and must yield the same order each time.
		/// </summary>
		private readonly IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> _source;

		/// <summary>
		/// Releases all resource used by this object. 
		/// Call it only after all handles are no longer needed.
		/// </summary>
		public abstract void Dispose();
	
		/// <summary>
		/// The index is the zero-based position of the pair in the source, as produced by
		/// MatchAddresses.
		/// </summary>
		protected abstract bool IsMatchAddressCore(int index, IMonColumnarAddressPrototype address, THandle handle);
	
		/// <summary>
		/// Gets value of the column with specified column name.
		/// </summary>
		/// <param name="columnName">Column name</param>
		/// <param name="value">Column value</param>
		/// <returns>True when value was extracted, otherwise false</returns>
		public abstract bool TryGetString(string columnName, out string value);
	
		/// <summary>
		/// Gets value of the column with specified column name.
		/// </summary>
		/// <param name="columnName">Column name</param>
		/// <param name="value">Column value</param>
		/// <returns>True when value was extracted, otherwise false</returns>
		public abstract bool TryGetLong(string columnName, out long? value);
	
		/// <summary>
		/// Gets value of the column with specified column name.
		/// </summary>
		/// <param name="columnName">Column name</param>
		/// <param name="value">Column value</param>
		/// <returns>True when value was extracted, otherwise false</returns>
		public abstract bool TryGetBoolean(string columnName, out bool? value);
	
		public abstract bool TryGetStatus(string path, out MonValueStatus? result);

		public abstract bool TryGetValue(string path, MonDataType dataType, int sourceIndex, out object value);

		protected abstract bool GetUtcTimestampCore(string path, MonTimestampOptions options, out DateTime result);

		protected abstract void SelectTokensCore(IMonCommonPathDataAddress address);

		public abstract bool MoveNextToken();

		protected abstract IEnumerable<MonReaderDataRow> GetDataRowsCore(CancellationToken cancellationToken);

		public enum MonDataReaderStage
		{
			Unspecified,
			Columnar,
			Json,
			Xml,
		}

		/// <summary>
		/// Stays Unspecified until SelectTokens or GetDataRows is first called, and is overwritten
		/// by each later call.
		/// </summary>
		protected MonDataReaderStage CurrentStage { get; private set; }

		protected MonDataReader(IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source)
		{
			_source = source ?? throw new ArgumentNullException(nameof(source));
		}

		public abstract Task<MonBeginReadResult> BeginReadAsync(
			IMonRuntimeDeviceBase owner,
			System.Text.StringBuilder query,
			IEnumerable<IMonTemplateOutputParameter> outputParameters,
			CancellationToken cancellationToken);

		public abstract IEnumerable GetValues(
			string valuePath,
			MonStatusUsage statusUsage,
			string statusPath,
			MonTimestampUsage timestampUsage,
			string timestampPath);

		protected IEnumerable<(IMonColumnarAddressPrototype, THandle)> Source
		{
			get => _source;
		}

		/// <summary>
		/// Null or whitespace-only strings give false with a null status. Any other input goes
		/// through Convert.ToInt64 and is cast, so "3" yields status 3 even when 3 is not a defined
		/// member, and non-numeric text throws.
		/// </summary>
		protected static bool ThrowOrParseStatus(object input, out MonValueStatus? result)
		{
			if(input is null)
			{
				result = default;
				return false;
			}

			if(input is string str && string.IsNullOrWhiteSpace(str))
			{
				result = default;
				return false;
			}

			var int64 = Convert.ToInt64(input);
			result = (MonValueStatus)int64;
			return true;
		}

		/// <summary>
		/// A null column set matches every row, and an empty one does too. Columns are checked in
		/// order and the first mismatch returns false. Int and Long columns are both read through
		/// TryGetLong, and a null long from the reader never equals the expected value.
		/// </summary>
		public bool EqualColumns(MonColumnSet columnSet, IMonDataReader<THandle> reader)
		{
			if(columnSet == null)
				return true;

			foreach(var column in columnSet.Columns)
			{
				var matched = column.ValueType switch
				{
					MonExpressionValueType.Long => reader.TryGetLong(column.Name, out var value) && Convert.ToInt64(column.Value) == value,
					MonExpressionValueType.Int => reader.TryGetLong(column.Name, out var value) && Convert.ToInt64(column.Value) == value,
					MonExpressionValueType.String => reader.TryGetString(column.Name, out var value) && value.Equals((string)column.Value, StringComparison.Ordinal),
					MonExpressionValueType.Boolean => reader.TryGetBoolean(column.Name, out var value) && (bool)column.Value == value,
					_ => throw new ArgumentOutOfRangeException(),
				};

				if(!matched)
					return false;
			}

			return true;
		}

		/// <summary>
		/// A DateTime input is returned unchanged. Otherwise only the first set flag, in the order
		/// OleAutomation, UnixMilliseconds, UnixSeconds, Rfc3339, picks the format, so combined
		/// flags never fall through to a later format. Non-numeric inputs are parsed from their
		/// ToString text.
		/// </summary>
		protected static bool ThrowOrGetTimestamp(object input, MonTimestampOptions options, out DateTime result)
		{
			DateTime? r = null;

			if(input != null)
			{
				// When exact datetime
				if(input is DateTime dateTime)
				{
					r = dateTime;
				}
				// When we don't know
				else if(options.HasFlag(MonTimestampOptions.OleAutomation))
				{
					if(MonMosUtils.IsNumeric(input))
					{
						var number = Convert.ToDouble(input);
						r = DateTime.FromOADate(number);
					}
					else if(double.TryParse(input.ToString(), out var number))
					{
						r = DateTime.FromOADate(number);
					}
				}
				else if(options.HasFlag(MonTimestampOptions.UnixMilliseconds))
				{
					if(MonMosUtils.IsNumeric(input))
					{
						// Convert.ToInt64 rounds fractional inputs to the nearest even integer at
						// halves, so 2.5 seconds becomes 2 and 3.5 becomes 4.
						var number = Convert.ToInt64(input);
						var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(number);
						// The DateTime of a Unix-based offset is the UTC wall time, with Kind
						// Unspecified.
						r = dateTimeOffset.DateTime;
					}
					else if(long.TryParse(input.ToString(), out var number))
					{
						var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds(number);
						r = dateTimeOffset.DateTime;
					}
				}
				else if(options.HasFlag(MonTimestampOptions.UnixSeconds))
				{
					if(MonMosUtils.IsNumeric(input))
					{
						var number = Convert.ToInt64(input);
						var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(number);
						r = dateTimeOffset.DateTime;
					}
					else if(long.TryParse(input.ToString(), out var number))
					{
						var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(number);
						r = dateTimeOffset.DateTime;
					}
				}
				else if(options.HasFlag(MonTimestampOptions.Rfc3339))
				{
					var str = input.ToString();

					// Parse to DateTime
					var parseResult = NodaTime.Text.OffsetDateTimePattern.Rfc3339.Parse(str);
					if(parseResult.Success)
					{
						var offsetDateTime = parseResult.Value;
						var dateTimeOffset = offsetDateTime.ToDateTimeOffset();
						// The offset is dropped here, leaving the local wall time of the parsed
						// text, so "10:00+02:00" gives 10:00, not 08:00.
						var tmp = dateTimeOffset.DateTime;
						r = tmp;
					}
					else if(MonDateTimeUtils.TryParseRfc3339WithNormalization(str, out var normalizedDateTimeOffset))
					{
						r = normalizedDateTimeOffset.DateTime;
					}
				}
			}

			// On failure callers get MinUtc together with false, never an unset value.
			result = r ?? MonDateTimeUtils.MinUtc;
			return r.HasValue;
		}

		/// <summary>
		/// The core value is treated as wall-clock time in sourceTimeZone and converted to UTC. Any
		/// exception from the conversion, for example a time that falls in a daylight-saving gap,
		/// is reported as false with MinUtc.
		/// </summary>
		public bool TryGetUtcTimestamp(string path, MonTimestampOptions options, TimeZoneInfo sourceTimeZone, out DateTime dateTime)
		{
			if(GetUtcTimestampCore(path, options, out var source))
			{
				// Resetting Kind stops ConvertTimeToUtc from throwing when the value is marked
				// Local or Utc but the zone differs.
				source = DateTime.SpecifyKind(source, DateTimeKind.Unspecified);
				try
				{
					dateTime = TimeZoneInfo.ConvertTimeToUtc(source, sourceTimeZone);
					return true;
				}
				catch
				{
					dateTime = MonDateTimeUtils.MinUtc;
					return false;
				}
			}

			dateTime = MonDateTimeUtils.MinUtc;
			return false;
		}

		public void SelectTokens(IMonCommonPathDataAddress pathAddress)
		{
			if(pathAddress == null)
				throw new ArgumentNullException(nameof(pathAddress));

			// Only XPath and JPath addresses are accepted. Any other path type throws before the
			// subclass is told to select tokens.
			CurrentStage = pathAddress.PathType switch
			{
				MonPathAddressType.XPath => MonDataReaderStage.Xml,
				MonPathAddressType.JPath => MonDataReaderStage.Json,
				_ => throw new ArgumentOutOfRangeException(),
			};

			SelectTokensCore(pathAddress);
		}

		public IEnumerable<MonReaderDataRow> GetDataRows(CancellationToken cancellationToken)
		{
			// Set eagerly, because this method is not an iterator and the core iterator only
			// starts running when the rows are enumerated.
			CurrentStage = MonDataReaderStage.Columnar;

			return GetDataRowsCore(cancellationToken);
		}

		public virtual IEnumerable<(IMonColumnarAddressPrototype Address, int Index, THandle Handle)> MatchAddresses(
			Func<THandle, bool> skipWhenTrue)
		{
			// The index here is the same slot the columnar subclass uses in its result cache.
			foreach(var (index, (address, handle)) in MoreEnumerable.Index(_source))
			{
				// A null predicate skips nothing. Skipped handles are never tested, so their cache
				// slots stay unset.
				if(skipWhenTrue?.Invoke(handle) == true)
					continue;

				if(!IsMatchAddressCore(index, address, handle))
					continue;

				yield return (address, index, handle);
			}
		}
	}

	public abstract class MonColumnarDataReader<THandle> : MonDataReader<THandle>
	{
		/// <summary>
		/// Marks a field that could not be read. Because it equals nothing else, an unreadable
		/// field and a null field compare as different.
		/// </summary>
		private static readonly object WrongFieldValue = new object();
		private readonly IEnumerable<string> _columnNames;
		/// <summary>
		/// Holds one entry per source pair, indexed by source position. A null IsMatch means not
		/// yet evaluated for the current key values.
		/// </summary>
		private readonly MonColumnSetCompareResult[] _resultCache;
		/// <summary>
		/// Stays null until the first record is read. Afterwards it holds the last seen value of
		/// each watched column.
		/// </summary>
		private Dictionary<string, object> _previousFieldValues;
		
		/// <summary>
		/// Returns true for a record, false at the end, and null for a record to skip without
		/// yielding it.
		/// </summary>
		protected abstract bool? MoveNextRecord();
		
		protected abstract bool TryGetField(string fieldName, out object value);

		protected MonColumnarDataReader(
			IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source,
			IEnumerable<string> columnNames)
			: base(source)
		{
			_columnNames = columnNames ?? throw new ArgumentNullException(nameof(columnNames));
			// The source is enumerated here only to size and fill the cache.
			_resultCache = new MonColumnSetCompareResult[source.Count()];

			foreach(var (index, _) in MoreEnumerable.Index(source))
			{
				_resultCache[index] = new MonColumnSetCompareResult();
			}
		}

		protected sealed override IEnumerable<MonReaderDataRow> GetDataRowsCore(CancellationToken cancellationToken)
		{
			var index = 0;
			while(true)
			{
				var ret = MoveNextRecord();
				if(ret is null)
					continue;
				if(ret == false)
					break;

				// Cancellation is checked only for records that are going to be yielded.
				cancellationToken.ThrowIfCancellationRequested();

				// Check re-evaluation for column indexes
				if(!(_previousFieldValues?.All(
										pair =>
										{
											var (key, value) = pair;
											var result = TryGetField(key, out var field)
												? field
												: WrongFieldValue;
											return Equals(value, result);
										}) ?? false))
				{
					// Runs on the first record, because a null dictionary makes the test false,
					// and whenever any watched column differs. With Id=5 stored, a next record
					// with Id=5 keeps the cached matches, while Id=6 clears them all and stores 6.
					foreach(var result in _resultCache)
					{
						result.IsMatch = null;
					}

					if(_previousFieldValues == null)
						_previousFieldValues = new Dictionary<string, object>(_columnNames.Count());

					foreach(var columnName in _columnNames)
					{
						_previousFieldValues[columnName] = TryGetField(columnName, out var val) ? val : WrongFieldValue;
					}
				}

				// The row number counts yielded records only, starting at 0, so skipped records
				// leave no gaps.
				yield return new MonReaderDataRow(index++);
			}
		}

		protected sealed override bool IsMatchAddressCore(int index, IMonColumnarAddressPrototype address, THandle handle)
		{
			// 比較結果のキャッシュ・反復処理最適化
			var result = _resultCache[index];
			// Evaluated at most once per address until the next column change clears the slot.
			result.IsMatch ??= EqualColumns(address.ColumnSet, this);
			return result.IsMatch.Value;
		}
	}

	/// <summary>
	/// A reference type, so each array slot can be updated in place through the local variable in
	/// IsMatchAddressCore.
	/// </summary>
	public class MonColumnSetCompareResult
	{
		public bool? IsMatch { get; set; }
	}
}
