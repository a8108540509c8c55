/*
 * Validates a new expression group id by checking the parent group's expression collection for an
 * expression that already uses the id. The attribute creates this validator and passes its field
 * name along.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Scripts.Validation {
	public class MonExpressionGroupIdValidator : MonPropertyValidator<IMonExpressionGroup, MonTextId> {
		protected override void ValidateTypedValueCore(IMonExpressionGroup owner, MonTextId newValue) {
			// If the parent is not an expression group, no check runs and any id passes.
			if(owner.GetParent() is IMonExpressionGroup parent) {
				var existingGroups=((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)parent).Collection;
				MonExpressionGroup.ThrowIfExpressionWithSameIdExists(newValue, existingGroups);
			}
		}
		public MonExpressionGroupIdValidator(){}
	}

	public class MonExpressionGroupIdValidationAttribute : MonPropertyValidationAttribute {
		public MonExpressionGroupIdValidationAttribute() : base(typeof(MonExpressionGroupIdValidator)) { }
		public override MonPropertyValidatorBase CreateValidatorInstance() => new MonExpressionGroupIdValidator { FieldName = FieldName };
	}
}
