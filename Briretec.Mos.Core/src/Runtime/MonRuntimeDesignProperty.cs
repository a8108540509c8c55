/*
 * Base for design-kind runtime properties: each reports PropertyType Design and requires a global
 * access check.
 */
namespace Briretec.Mos.Core.Runtime
{
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.ObjectModel;

	public abstract class MonRuntimeDesignProperty : MonRuntimeObjectProperty
	{
		protected MonRuntimeDesignProperty(IMonRuntimeObject owner) 
			: base(owner)
		{ }

		public override bool CheckGlobalAccess
		{
			get { return true; }
		}

		public override MonRuntimePropertyType PropertyType
		{
			get { return MonRuntimePropertyType.Design; }
		}
	}
}
