/*
 * Defines an abstract, read-only REST connector address that locates a value, and optionally a
 * status and a timestamp, inside an XML or JSON document using path expressions. The derived class
 * picks the syntax through PathType. The context constructor uses PathType to set default paths,
 * and ToDisplayText uses it to choose key names. Display text quotes each path after escaping it,
 * lists status and timestamp only when they are set, then passes the builder to
 * AppendToDisplayText. Comparison is handed to MonPathAddressComparer.
 */
using System;
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
	[MonAspect]
	public abstract class MonPathDataAddress<TPrototype>
		: MonSpecificConnectorAddress<TPrototype>, IMonPathDataAddress, IMonCommonPathDataAddress
		where TPrototype : IMonPathDataAddressPrototype
	{
		#region Fields

		[MonAspectSettings(RelatedProperties = new[]{ nameof(Path) })] private string _path ;
		[MonAspectSettings(RelatedProperties = new[]{ nameof(ValuePath) })] private string _valuePath ;
		[MonAspectSettings(RelatedProperties = new[]{ nameof(StatusPath) })] private string _statusPath;
		[MonAspectSettings(RelatedProperties = new[]{ nameof(TimestampPath) })] private string _timestampPath;
		public const string DefaultXmlPath = "/value";
		public const string DefaultXmlValuePath = ".";
		public const string DefaultJsonPath = "$";
		public const string DefaultJsonValuePath = "value";

		/// <summary>
		/// These are parallel arrays given to EscapeText, where entry i of EscapingChars pairs with
		/// entry i of EscapeSequences, so a double quote pairs with two double quotes.
		/// </summary>
		private static readonly string[] EscapingChars = new[] { "\"" };
		private static readonly string[] EscapeSequences = new[] { "\"\"" };

		#endregion

		public abstract MonPathAddressType PathType { get; }

		#region Constructors
		protected MonPathDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options)
			: base(context, dataType, options)
		{
			// PathType is abstract and is read during construction, so the derived override runs
			// before the derived constructor body and must not rely on that class's own fields.
			// Any value other than XPath or JPath throws.
			switch (PathType)
			{
				case MonPathAddressType.XPath:
					Path = DefaultXmlPath;
					ValuePath = DefaultXmlValuePath;
					break;
				case MonPathAddressType.JPath:
					Path = DefaultJsonPath;
					ValuePath = DefaultJsonValuePath;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(PathType), PathType, null);
			}
		}
		/// <summary>
		/// This constructor sets no default paths, unlike the context constructor.
		/// </summary>
		protected MonPathDataAddress(MonObjectStamp stamp, MonDataType dataType)
			: base(stamp, dataType) { }
		#endregion

		#region IMonDataAddressBase Members

		/// <summary>
		/// Addresses of this kind are read-only and offer no history reads.
		/// </summary>
		public override bool IsReadOnly => true;

		public override bool SupportedHistoryRead => false;

		public override MonDataAddressSortOrder SortOrder => 
			  MonDataAddressSortOrder.Primary 
			| MonDataAddressSortOrder.Secondary 
			| MonDataAddressSortOrder.SpecificConnector;

		protected override void CompareCore(MonComparisionEdge edge, IMonDataAddressBase other)
		{
			// The edge loads both addresses, and the shared comparer instance then compares them.
			MonPathAddressComparer.Instance.Compare(edge.Load(this, other));
		}

		public override string DisplayText => ToDisplayText(this);

		#endregion

		#region Private Methods
		private static void AppendPathUtil(StringBuilder sb, string key, string path)
		{
			sb.Append(key);
			sb.Append('=');
			sb.Append('\"');
			sb.Append(MonStringUtils.EscapeText(path, EscapingChars, EscapeSequences));
			sb.Append('\"');
		}
		#endregion

		#region Public Methods
		#region IMonDataAddressPrototype Members
		[MonCallerAccess]
		[MonPermission(MonTagPermissions.UpdateTag)]
		public string Path { get => _path; set => _path = value; }
		[MonCallerAccess]
		[MonPermission(MonTagPermissions.UpdateTag)]
		public string ValuePath { get => _valuePath; set => _valuePath = value; }
		[MonCallerAccess]
		[MonPermission(MonTagPermissions.UpdateTag)]
		public string StatusPath { get => _statusPath; set => _statusPath = value; }
		[MonCallerAccess]
		[MonPermission(MonTagPermissions.UpdateTag)]
		public string TimestampPath { get => _timestampPath; set => _timestampPath = value; }
		public sealed override MonConnectorType ConnectorType =>
			MonConnectorType.Rest;

		#endregion

		/// <summary>
		/// This method is static and takes the interface, so any IMonCommonPathDataAddress can be
		/// rendered. For example, JPath with Path "$", ValuePath "value", no StatusPath and
		/// TimestampPath "ts" gives jpath="$", jvalue="value", jtime="ts", followed by whatever
		/// AppendToDisplayText adds.
		/// </summary>
		public static string ToDisplayText(IMonCommonPathDataAddress address)
		{
			StringBuilder sb = new StringBuilder();
			switch (address.PathType)
			{
				case MonPathAddressType.XPath:
					sb.Append("xpath");
					break;
				case MonPathAddressType.JPath:
					sb.Append("jpath");
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			sb.Append('=');
			sb.Append('\"');
			sb.Append(MonStringUtils.EscapeText(address.Path, EscapingChars, EscapeSequences));
			sb.Append('\"');

			string valueKeyPath;
			string statusKeyPath;
			string timeKeyPath;
			// A second switch on the same PathType picks the key names for the secondary paths,
			// and it throws for unsupported types just as the first one does.
			switch (address.PathType)
			{
				case MonPathAddressType.XPath:
					valueKeyPath = "xvalue";
					statusKeyPath = "xstatus";
					timeKeyPath = "xtime";
					break;
				case MonPathAddressType.JPath:
					valueKeyPath = "jvalue";
					statusKeyPath = "jstatus";
					timeKeyPath = "jtime";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			sb.Append(',');
			sb.Append(' ');
			// ValuePath is always written, even when it is null or empty, while status and
			// timestamp are skipped in that case.
			AppendPathUtil(sb, valueKeyPath, address.ValuePath);
			if (!string.IsNullOrEmpty(address.StatusPath))
			{
				sb.Append(',');
				sb.Append(' ');
				AppendPathUtil(sb, statusKeyPath, address.StatusPath);
			}
			if (!string.IsNullOrEmpty(address.TimestampPath))
			{
				sb.Append(',');
				sb.Append(' ');
				AppendPathUtil(sb, timeKeyPath, address.TimestampPath);
			}
			// The base part of the text is appended last, after all path entries.
			AppendToDisplayText(sb, address);

			return sb.ToString();
		}

		#endregion
	}
}
