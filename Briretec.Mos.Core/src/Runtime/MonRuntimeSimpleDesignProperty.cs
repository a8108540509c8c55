/*
 * Design property backed by reflection whose writes go to the owner's creator object rather than
 * the owner; its name is the metadata's AliasPascal when both are present, otherwise the CLR
 * property name.
 */
using System.Reflection;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeSimpleDesignProperty : MonRuntimeReflectionProperty
    {
        private readonly MonObjectPropertyMetadata _metadata;


        public MonRuntimeSimpleDesignProperty(IMonRuntimeObject owner, PropertyInfo targetProperty,
            MonObjectPropertyMetadata metadata = null)
            : base(owner, targetProperty)
        {
            _metadata = metadata;
        }


        public override bool CheckGlobalAccess => true;

        public override string Name => _metadata?.AliasPascal ?? TargetProperty.Name;


        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            // Returns Good whenever SetValue returns; a throwing setter surfaces as the
            // TargetInvocationException raised by PropertyInfo.SetValue rather than as a status.
            TargetProperty.SetValue(Owner.GetCreator(), value);
            return MonValueStatus.Good;
        }

        public override bool CommitIsRequired => true;

        public override MonRuntimePropertyType PropertyType => MonRuntimePropertyType.Design;
    }
}
