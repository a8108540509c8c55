/*
 * Captures an expression's script settings as a prototype and later builds a new expression from
 * them. The first constructor copies comment, queue size, time limit and discard flag from a live
 * expression. The JSON constructor leaves them to be set through the public setters. CreateObject
 * creates the object through its owner, and Fill then writes the stored values onto it.
 */
namespace Briretec.Mos.Core.Scripts
{
    using System;
    using Newtonsoft.Json;
    using ObjectModel;

    public sealed class MonExpressionPrototype : MonScriptPrototype<IMonExpressionGroup, MonExpression>, IMonExpressionPrototype
    {
        internal MonExpressionPrototype(MonExpression original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            Comment = original.Comment;
            ExecutionQueueSize = original.ExecutionQueueSize;
            MaxExecutionTime = original.MaxExecutionTime;
            DiscardOldest = original.DiscardOldest;
        }

        [JsonConstructor]
        private MonExpressionPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonExpression CreateObject(IMonExpressionGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // Only a group or the script manager can create an expression. Each owner type has its
            // own internal factory that receives the requested identifier.
            var monExpressionGroup = owner as MonExpressionGroup;
            if (monExpressionGroup != null)
            {
                return monExpressionGroup.CreateExpressionInternal(newId, options);
            }

            var monScriptManager = owner as MonScriptManager;
            if (monScriptManager != null)
            {
                return monScriptManager.CreateExpressionInternal(newId, options);
            }

            // Any other owner type cannot host an expression, so creation stops here.
            throw new ArgumentException(nameof(owner));
        }

        protected override void Fill(MonExpression newObject)
        {
            // The base fill runs first, so the code and access data are applied before the
            // expression-specific settings.
            base.Fill(newObject);

            newObject.Comment = Comment;
            newObject.ExecutionQueueSize = ExecutionQueueSize;
            newObject.MaxExecutionTime = MaxExecutionTime;
            newObject.DiscardOldest = DiscardOldest;
        }

        public string Comment { get; set; }

        public int ExecutionQueueSize { get; set; }

        public int MaxExecutionTime { get; set; }

        public bool DiscardOldest { get; set; }
    }
}
