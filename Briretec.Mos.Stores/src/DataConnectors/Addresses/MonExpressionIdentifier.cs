/*
 * Represents a named identifier node in an expression tree, paired with the value type it carries.
 * The constructor rejects null, empty or whitespace names, then runs two validators before storing
 * the name. Equality, hashing and ordering all use Type first and then Name. AsText wraps the name
 * in the identifier quotes taken from the display options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonExpressionIdentifier : MonExpressionNode
    {
        public MonExpressionIdentifier(string name, MonExpressionValueType type)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentOutOfRangeException("name");

            MonIllegalCharactersValidator.ValidateOrError(name, "Identifier");
            MonNotBeginWithValidator.ValidateOrError(name, "Identifier", "__intpar");

            Name = name;
            Type = type;
        }

        public string Name { get; }
        public MonExpressionValueType Type { get; }


        protected override void EqualsImpl(MonExpressionNode other, MonImmutableFalse edge)
        {
            // Names are compared ordinally, so they are case-sensitive: "Col" and "col" are
            // different identifiers.
            edge.Cast<MonExpressionIdentifier>(this, other)
                .ShouldFalseWhen(o => o.Type)
                .ShouldFalseWhen((f, s) => string.Equals(f.Name, s.Name, StringComparison.Ordinal));
        }

        protected override void GetHashCodeImpl(IList<object> list)
        {
            list.Add(Type);
            list.Add(Name);
        }

        protected override void CompareToImpl(MonComparisionEdge edge, MonExpressionNode other)
        {
            edge.Load<MonExpressionIdentifier>(this, other)
                .WithComparision(o => (int)o.Type)
                .WithComparision((a, b) => StringComparer.Ordinal.Compare(a.Name, b.Name));
        }



        public override string AsText(IMonExpressionDisplayOptions options)
        {
            // The name is placed between the two quotes as-is; for example, with quotes [ and ],
            // Col gives [Col].
            return options.StartIdentQuote + Name + options.EndIdentQuote;
        }





        public override string ToString()
        {
            return AsText(MonExpressionDisplayOptions.Default);
        }




    }
}
