/*
 * Validates a new expression id against the parent's collection of groups, so the id cannot match
 * a group already there. The attribute builds the validator and carries its field name over.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Scripts.Validation {
	public sealed class MonExpressionIdValidator : MonPropertyValidator<MonExpression, MonTextId> {
		protected override void ValidateTypedValueCore(MonExpression owner, MonTextId newValue) {
			// Expressions without a parent are not checked, so any id passes.
			if (owner.Parent != null) {
				var existingExpressions =((IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>)owner.Parent).Collection;
				MonExpression.ThrowIfGroupWithSameIdExists(newValue, existingExpressions);
			}
		}
	}

	public sealed class MonExpressionIdValidationAttribute : MonPropertyValidationAttribute {
		public MonExpressionIdValidationAttribute() : base(typeof(MonExpressionIdValidator)) { }
		public override MonPropertyValidatorBase CreateValidatorInstance() => new MonExpressionIdValidator { FieldName = FieldName };
	}
}
