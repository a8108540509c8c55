/*
 * Runtime typed value holder that raises ValueChanged with data source change details, returns its
 * final value state through an out parameter and exposes access rights.
 */
using System;
using Briretec.Mos.Core.Common.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.DataSources.Runtime
{
    public interface IMonRuntimeValueContainer : IMonRuntimeTypedValueObject
    {
        event EventHandler<MonDataSourceValuesChanged> ValueChanged;

        void GetValueState(out MonFinalValueState state);

        MonTagAccessRights AccessRights { get; }
    }
}
