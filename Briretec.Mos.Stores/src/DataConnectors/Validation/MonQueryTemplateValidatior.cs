using System;
using Briretec.Mos.Stores.Properties;
using System.Linq;
using Briretec.Mos.Core.Validation;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using Scriban;


namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// QueryTemplate validator.
    /// </summary>
    public sealed class MonScribanQueryTemplateValidator : MonPropertyValidator<IMonCommonAbstractRequester, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonScribanQueryTemplateValidator"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validted field.</param>
        public MonScribanQueryTemplateValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonAbstractRequester owner, string newValue)
        {
            // Parsing is enough to find syntax errors; the template is not rendered here.
            var template = Template.Parse(newValue);
            if (template.HasErrors)
            {
                // All parser messages are joined one per line, so every error is shown at once.
                throw new ArgumentException(Resources.QueryTemplateValidator_ContainsFollowingErrors + string.Join(Environment.NewLine, template.Messages));
            }
        }
    }

    /// <summary>
    /// Validates DataAddress query template.
    /// </summary>
    public sealed class MonScribanQueryTemplateValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonScribanQueryTemplateValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonScribanQueryTemplateValidationAttribute(string fieldName) : base(typeof(MonScribanQueryTemplateValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonScribanQueryTemplateValidator(FieldName);
        }
    }
}
