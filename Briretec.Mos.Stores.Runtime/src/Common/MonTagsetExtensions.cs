/*
 * Extension helpers for time-series store tagsets. One builds the Influx line-protocol tags for a
 * series from its address kind and the store's tag flags. Two collect distinct tag keys into a
 * MonTagsetKeyCollection. One turns tags into a JSON object whose keys come in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Common
{
	public static class MonTagsetExtensions
	{
		public static IEnumerable<MonInfluxLpTag> ToLineProtocolTags(this IMonCommonTimeSeriesDbStoreAddress address, IMonContext context, IMonCommonTagsetStoreProvider dataStore, MonObjectStamp dataStoreStamp, string timeSeriesPath, MonObjectStamp timeSeriesStamp, string timeSeriesComment, string serverUidBase64 = null)
		{
			// The server UID text is computed from the context only when the caller passes none.
			if (serverUidBase64 == null)
			{
				var serverUid = context.GetServerUid();
				serverUidBase64 = Org.BouncyCastle.Utilities.Encoders.Base64.ToBase64String(serverUid.ToByteArray());
			}

			var result = new List<MonInfluxLpTag>();

			string tagsetDesc;
			// The series id tag value depends on the address kind. Hash addresses use the object
			// stamp, combined with the server UID when the store asks for it. Path addresses use
			// the series path, and custom addresses use their own key. Any other kind throws
			// NotSupportedException.
			switch (address)
			{
				case IMonTimeSeriesDbStoreHashAddressPrototype _:
					if (dataStore.UseServerUidInHashAddresses)
					{
						tagsetDesc = MonMosUtils.GetUniqueObjectKey(context.GetServerUid(), timeSeriesStamp);
					}
					else
					{
						tagsetDesc = timeSeriesStamp.ToBase64();
					}

					break;
				case IMonTimeSeriesDbStorePathAddressPrototype _:
					tagsetDesc = timeSeriesPath;
					break;
				case IMonTimeSeriesDbStoreCustomAddressPrototype customAddress:
					tagsetDesc = customAddress.Key;
					break;
				default:
					throw new NotSupportedException("Address is not supported");
			}

			// The id tag always comes first. The optional tags follow in a fixed order, each added
			// only when the store's matching flag is set.
			result.Add(new MonInfluxTimeSeriesIdTag(tagsetDesc));
			if (dataStore.AddServerUidTag)
			{
				result.Add(new MonInfluxServerUidTag(serverUidBase64));
			}

			if (dataStore.AddStoreUidTag)
			{
				result.Add(new MonInfluxStoreUidTag(dataStoreStamp.ToBase64()));
			}

			if (dataStore.AddTimeSeriesUidTag)
			{
				result.Add(new MonInfluxTimeSeriesUidTag(timeSeriesStamp.ToBase64()));
			}

			if (dataStore.AddTimeSeriesPathTag)
			{
				result.Add(new MonInfluxTimeSeriesPathTag(timeSeriesPath));
			}

			if (dataStore.AddTimeSeriesCommentTag)
			{
				result.Add(new MonInfluxTimeSeriesCommentTag(timeSeriesComment));
			}

			if (dataStore.AddHostnameTag)
			{
				result.Add(new MonInfluxHostnameTag());
			}

			return result.ToArray();
		}

		public static MonTagsetKeyCollection AsKeys(this IEnumerable<IMonCommonDatabaseConnectorTagAddressTuple> tagSet)
		{
			var builder = new MonTagsetKeyCollection();
			// Keys compare ordinally through the collection, so keys that differ only in case stay
			// separate entries.
			foreach (var tuple in tagSet)
			{
				if (!builder.Contains(tuple.TagKey))
					builder.Add(tuple.TagKey);
			}

			return builder;
		}

		public static MonTagsetKeyCollection AsKeys(this IEnumerable<MonInfluxTagPair> tagSet)
		{
			var builder = new MonTagsetKeyCollection();
			foreach (var tuple in tagSet)
			{
				if (!builder.Contains(tuple.TagKey))
					builder.Add(tuple.TagKey);
			}

			return builder;
		}

		public static JObject ToJson(this IEnumerable<MonInfluxLpTag> pairs)
		{
			var result = new JObject();
			// Sorting ordinally by escaped key makes the property order independent of the input
			// order. A null RawValue is written as JSON null.
			foreach (var pair in pairs.OrderBy(x => x.EscapedKey, StringComparer.Ordinal))
			{
				result.Add(pair.EscapedKey, pair.RawValue ?? JsonConvert.Null);
			}

			return result;
		}
	}
}
