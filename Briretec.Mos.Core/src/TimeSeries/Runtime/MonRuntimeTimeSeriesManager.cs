/*
 * Runtime counterpart of the time series manager, built from a MonTimeSeriesManager. It reports
 * the TimeSeries access category and presents itself as a folder for OPC UA organization. Its run
 * and dead hooks come from the generic runtime manager, whose versions do nothing.
 */
namespace Briretec.Mos.Core.TimeSeries.Runtime
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;

	using Briretec.Mos.Core.DataSources;
	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Runtime;
	using Briretec.Mos.Core.Validation;
	using Briretec.Mos.Core.StoreAddresses;
	using Briretec.Mos.Core.Stores;
	using Briretec.Mos.Core.OpcUa;
	using Briretec.Mos.Core.Permissions;
	using Briretec.Mos.Core.OpcUa.Runtime;

using Briretec.Mos.Core.Utils;
using System.Resources;

	public sealed class MonRuntimeTimeSeriesManager : MonRuntimeManager<MonTimeSeriesManager, MonManagerPrototype<MonTimeSeriesManager>, MonRuntimeInfo>, 
		IMonRuntimeOpcUaOrganize
	{
		internal MonRuntimeTimeSeriesManager([NotNull]MonTimeSeriesManager creator)
			: base(creator)
		{ }

		public override MonClientAccessCategory Category
		{
			get { return MonClientAccessCategory.TimeSeries; }
		}

		public MonOpcUaOrganizeType OrganizeType
		{
			get { return MonOpcUaOrganizeType.Folder; }
		}
	}
}
