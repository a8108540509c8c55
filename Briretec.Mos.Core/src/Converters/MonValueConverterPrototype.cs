/*
 * Base prototype for value converters, under a fixed single id. It can be built from an existing
 * converter or from child prototypes. It exposes an abstract display text and raises
 * PropertyChanged so bound views follow edits to the prototype's settings.
 */
using System.ComponentModel;

using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Converters
{
    public abstract class MonValueConverterPrototype<TConverter> : MonObjectPrototype<
        IMonValueConverterOwner, TConverter, MonSingleId>, IMonValueConverterPrototype
        where TConverter : IMonValueConverter
    {
        /// <summary>
        /// Builds the prototype from an existing converter, which must not be null.
        /// </summary>
        protected MonValueConverterPrototype(
                [Annotations.NotNull] TConverter original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        /// <summary>
        /// Builds a fresh prototype whose id is always MonSingleId.Id.
        /// </summary>
        protected MonValueConverterPrototype(
            IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(MonSingleId.Id, childPrototypes, settings)
        {
        }

        public abstract string DisplayText { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from a property setter with no argument, CallerMemberName fills in that setter's
        /// property name; with no subscribers nothing happens.
        /// </summary>
        [Annotations.NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName]
            string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
