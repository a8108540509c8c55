using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// Description and DataType are named for fold-back handling as read-only parts when a
    /// prototype is cloned.
    /// </summary>
    [FoldBackReadOnly(nameof(MonObjectPrototype<MonExpression,TObject,MonTextId>.Clone), typeof(string), typeof(IMonDataTypeIdLink))]
    public abstract class MonMethodArgumentPrototype<TObject> : MonObjectPrototype<MonExpression, TObject, MonTextId>,
        IMonMethodArgumentPrototype where TObject : IMonMethodArgument
    {
        /// <summary>
        /// Takes a snapshot of the argument's description and data type when the template is made.
        /// Later edits to the original do not reach this template.
        /// </summary>
        protected MonMethodArgumentPrototype(TObject original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Copied here because the base constructor captures only identity and children, not
            // these argument fields.
            Description = original.Description;
            DataType = original.DataType;
        }

        /// <remarks>
        /// <para>
        /// The user should call <see cref="Clone"/> or <see cref="MonObjectPrototype{MonExpression, TObject, MonTextId}.GetKnownPrototype"/> method to create prototypes.
        /// And the recommendation below is applicable only for versioning as deserialization is only a small sub scenario in this situation.
        /// This constructor is kept to support deserialization.
        /// </para>
        /// </remarks>
        /// <exclude/>
        protected MonMethodArgumentPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// Base fill runs first so that inherited state is applied before the argument fields are
        /// set.
        /// </summary>
        protected override void Fill(TObject newObject)
        {
            base.Fill(newObject);
            // Writes the template's current values, which may differ from the original's if they
            // were changed after capture.
            newObject.Description = Description;
            newObject.DataType = DataType;
        }

        private string _description;
        /// <summary>
        /// No validation is done here; null is stored as given and copied onto new objects by Fill.
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
            }
        }

        MonDataType _dataType;
        public MonDataType DataType { get => _dataType; set => _dataType = value; }
    }
}
