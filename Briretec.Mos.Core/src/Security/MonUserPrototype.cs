using Newtonsoft.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Security
{
    /// <summary>
    ///     Mos user prototype.
    /// </summary>
    public sealed class MonUserPrototype : MonObjectPrototype<MonSecurityManager, MonUser, MonTextId>
    {
        /// <summary>
        /// Starts empty. The constructor that takes a user does not set it, so a prototype made
        /// from a user carries an empty password until Password is assigned.
        /// </summary>
        private string _password = "";
        private bool _isEnabled;

        internal MonUserPrototype([NotNull] MonUser original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            IsEnabled = original.IsEnabled;
        }

        /// <summary>
        /// IsEnabled is not a parameter here. It keeps its default false unless the JSON fills the
        /// public setter after construction.
        /// </summary>
        [JsonConstructor]
        private MonUserPrototype(
            MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, string password)
            : base(originalId, childPrototypes, settings)
        {
            Password = password;
        }

        /// <summary>
        ///     The password.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        ///     Indicates whether this object is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }

            set { _isEnabled = value; }
        }

        /// <summary>
        ///     Creates the user.
        /// </summary>
        /// <param name="owner">The target owner.</param>
        /// <param name="newId">The new id.</param>
        /// <param name="options"></param>
        /// <returns>The new user.</returns>
        protected override MonUser CreateObject(MonSecurityManager owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner builds the instance, and its properties are applied afterwards in Fill.
            return owner.CreateUserInternal(newId, options);
        }

        /// <summary>
        ///     Fills the user.
        /// </summary>
        /// <param name="newObject">The user.</param>
        protected override void Fill(MonUser newObject)
        {
            base.Fill(newObject);

            // The password goes through SetPassword rather than a property. With the constructor
            // that takes a user, this is the empty default unless Password was assigned.
            newObject.SetPassword(_password);
            newObject.IsEnabled = IsEnabled;
        }
    }
}
