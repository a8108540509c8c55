using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.Tags.Runtime
{
    /// <summary>
    /// The values a data source took in one change, oldest first; SkipOpcUpdate tells the OPC UA
    /// variables of the source not to publish them.
    /// </summary>
    public class MonDataSourceValuesChanged : EventArgs
    {
        public MonDataSourceValuesChanged(IEnumerable<MonFinalValueState> values, bool skipOpcUpdate = false)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));

            Values = values.ToArray();
            SkipOpcUpdate = skipOpcUpdate;
        }

        public MonFinalValueState[] Values { get; }

        public bool SkipOpcUpdate { get; }
    }
}
