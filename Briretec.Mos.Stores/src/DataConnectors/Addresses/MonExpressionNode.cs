using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// MonExpressionNode
    /// base for a Node on a SQL like expression tree
    /// # Overview
    /// Properties can be 'chained' onto each other,
    /// this forms an expression tree (<see cref="MonExpressionNode"/>)
    /// A property (node on the tree)
    /// can be one of:
    /// <list type="">
    /// <item>
    /// <description><see cref="MonExpressionParameter"/> - the name of an 'passed in' parameter (similar to a column in SQL when passing in a row) </description>
    /// </item>
    /// <item>
    /// <description><see cref="MonExpressionBinaryNode"/> - an operation that is used to compare 2 properties e.g. "x.a = 1" or "x.a and x.b" </description>
    /// </item>
    /// <item>
    /// <description><see cref="MonExpressionValue"/> - to contain a value to be compared to a parameter or expression </description>
    /// </item>
    /// </list>
    /// 
    /// </summary>
    public abstract class MonExpressionNode : IEquatable<MonExpressionNode>,
                                              IComparable<MonExpressionNode>
    {
        /// <summary>
        /// This is the default quote for strings that we are currently using to build a connectors address
        /// This used for most MonExpressionNode's when the string gets built to a full expression
        /// </summary>
        public const string DefaultStringQuote = "'";

        /// <summary>
        /// comparing this node to a passed in node 
        /// 
        /// order of evaluation should use the equality order of the particular node type
        /// </summary>
        protected abstract void CompareToImpl(MonComparisionEdge edge, MonExpressionNode other);

        /// <summary>
        ///  equality comparison between this node and the passed in node
        /// </summary>
        protected abstract void EqualsImpl(MonExpressionNode other,MonImmutableFalse edge);

        /// <summary>
        /// gathers facets to get the hash code for this node
        /// </summary>
        /// <param name="list"></param>
        protected abstract void GetHashCodeImpl(IList<object> list);
        /// <summary>
        /// Quoting and operators come only from options, so one tree can be rendered in more than
        /// one style.
        /// </summary>
        public abstract string AsText(IMonExpressionDisplayOptions options);

        #region Implementation of IEquatable<in MonExpressionNode>

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.</returns>
        public bool Equals(MonExpressionNode other)
        {
            if (other is null) return false;
            // The same instance is equal without calling EqualsImpl.
            if (ReferenceEquals(this, other)) return true;

            var tmp = new MonImmutableFalse();
            // Through this typed overload EqualsImpl can receive a node of another derived class.
            // Equals(object) filters those out earlier.
            EqualsImpl(other, tmp);
            return tmp.Value;
        }

        #endregion

        #region Overrides of Object

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Nodes of different derived classes are never equal here.
            if (obj.GetType() != GetType()) return false;
            return Equals((MonExpressionNode)obj);
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // GetHashCodeImpl must add only facets that EqualsImpl compares; otherwise equal nodes
            // could hash differently.
            var comp = new List<object>();
            GetHashCodeImpl(comp);
            return BriretecUtils.GetCustomHashCode(comp);
        }

        #endregion

        public static bool operator ==(MonExpressionNode left,
                                       MonExpressionNode right)
        {
            // Nulls are handled by object.Equals before the overridden Equals(object) runs.
            return Equals(left, right);
        }

        public static bool operator !=(MonExpressionNode left,
                                       MonExpressionNode right)
        {
            return !Equals(left, right);
        }


        #region Implementation of IComparable<in MonExpressionNode>

        /// <summary>
        ///     Compares the current instance with another object of the same type and returns an integer that indicates
        ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the other
        ///     object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
        ///     Value Meaning Less than zero This instance precedes <paramref name="other" /> in the sort order.  Zero This
        ///     instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero This
        ///     instance follows <paramref name="other" /> in the sort order.
        /// </returns>
        public int CompareTo(MonExpressionNode other)
        {
            // The reference check comes before the null check, so a node compared with itself
            // returns 0 without calling CompareToImpl.
            if (ReferenceEquals(this, other)) return 0;
            // Null sorts before any node.
            if (other is null) return 1;
            var result = new MonComparisionEdge();
           
            // Derived classes add their ordering steps to result; the outcome is whatever the edge
            // holds afterwards.
            CompareToImpl(result,other);
            
            return result.Result;
        }

        #endregion
    }
}
