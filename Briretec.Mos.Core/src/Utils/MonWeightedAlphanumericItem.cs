using System;
using Briretec.Mos.Core.Annotations;


#region Using Directives

#endregion Using Directives

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    ///     Класс элемента алфавитно - цифрового выражения свидетельствует о "весе" этого выражения.
    /// </summary>
    public class MonWeightedAlphanumericItem : IComparable, IComparable<MonWeightedAlphanumericItem>
    {
        /// <summary>
        ///     Инициирует вновь созданный экземпляр класса <see cref="MonWeightedAlphanumericItem" />.
        /// </summary>
        public MonWeightedAlphanumericItem(int weight, [NotNull] MonAlphanumericExpression expression)
        {
            // Weight decides the order first; the expression only breaks ties.
            this.Weight = weight;

            this.Expression = expression ?? throw new ArgumentNullException(nameof(expression));
        }

        /// <summary>
        ///     Сравнивает текущий экземпляр со вторым объектом того же типа и возвращает целое число, указывающее, идет ли
        ///     текущий экземпляр до или после второго объекта в порядке сортировки, или они появляются в одной позиции в порядке
        ///     сортировки.
        /// </summary>
        /// <param name="obj">Объект, с которым будет производиться сравнение.</param>
        /// <returns>
        ///     Целое знаковое число, указывающее относительные значения этого экземпляра и <paramref name="obj" />.
        ///     <para>
        ///         Возвращаемое значение:
        ///         <list type="bullet">
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр предшествует в порядке сортировки. Возвращается отрицательное
        ///                     целое число.
        ///                 </term>
        ///             </item>
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр позиционируется на той же позиции в порядке сортировки, что и
        ///                     <paramref name="obj" />. Возвращается значение 0.
        ///                 </term>
        ///             </item>
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр следует после <paramref name="obj" /> в порядке сортировки. Возвращается
        ///                     положительное целое число.
        ///                 </term>
        ///             </item>
        ///         </list>
        ///     </para>
        /// </returns>
        public int CompareTo(object obj)
        {
            // Objects of another type become null here and so sort before this instance.
            return this.CompareTo(obj as MonWeightedAlphanumericItem);
        }

        /// <summary>
        ///     Сравнивает текущий экземпляр с другим объектом того же типа и возвращает целое число, указывающее, идет ли
        ///     текущий экземпляр до или после второго объекта в порядке сортировки, или они появляются в одной позиции
        ///     в порядке сортировки.
        /// </summary>
        /// <param name="other">Объект, с которым будет производиться сравнение.</param>
        /// <returns>
        ///     Целое знаковое число, указывающее относительные значения этого экземпляра и <paramref name="other" />,
        ///     <para>
        ///         Возвращаемое значение:
        ///         <list type="bullet">
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр предшествует в порядке сортировки. Возвращается отрицательное
        ///                     целое число.
        ///                 </term>
        ///             </item>
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр позиционируется на той же позиции в порядке сортировки, что и
        ///                     <paramref name="other" />. Возвращается значение 0.
        ///                 </term>
        ///             </item>
        ///             <item>
        ///                 <term>
        ///                     Данный экземпляр следует после <paramref name="other" /> в порядке сортировки. Возвращается
        ///                     положительное целое число.
        ///                 </term>
        ///             </item>
        ///         </list>
        ///     </para>
        /// </returns>
        public int CompareTo(MonWeightedAlphanumericItem other)
        {
            // Null sorts before any item, as the usual comparison convention requires.
            if (other == null)
            {
                return 1;
            }

            var returnValue = this.Weight.CompareTo(other.Weight);

            return returnValue != 0 ? returnValue : this.Expression.CompareTo(other.Expression);
        }

        /// <summary>
        ///     Получает вес элемента.
        /// </summary>
        /// <value>Целочисленный вес.</value>
        public int Weight { get; }

        /// <summary>
        ///     Выражение, алфавитно-цифровое сравнение.
        /// </summary>
        /// <value>The expression.</value>
        public MonAlphanumericExpression Expression { get; }
    }
}
