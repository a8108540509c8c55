/*
 * Event data for a completed write, holding the written node ids, the values and the per-node
 * results as three parallel sequences, stored exactly as they were passed in.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.OpcUa.System
{
    public class MonOpcUaWritingCompletedArgs : EventArgs
    {
        public MonOpcUaWritingCompletedArgs(IEnumerable<NodeId> nodeIds, IEnumerable<object> values, IEnumerable<ServiceResult> results)
        {
            NodeIds = nodeIds;
            Values = values;
            Results = results;
        }

        public IEnumerable<NodeId> NodeIds { get; }
        public IEnumerable<object> Values { get; }
        public IEnumerable<ServiceResult> Results { get; }
    }
}
