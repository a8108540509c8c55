using System;

namespace Briretec.Mos.License 
{
    /// <summary>
    ///   Use the Feature attribute to decorate your code paths that perform a feature check against a Briretec product.
    /// </summary>
    public sealed class MonFeatureAttribute : Attribute
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MonFeatureAttribute"/> class.
        /// </summary>
        /// <param name="feature">
        ///   A string name that represents the feature that your application will check against.
        /// </param>
        public MonFeatureAttribute(string feature)
        {
            // Only null is rejected; an empty or whitespace feature name is accepted as is.
            Feature = feature ?? throw new ArgumentNullException("feature");
        }

        /// <summary>
        ///   Gets the feature of the <see cref="MonFeatureAttribute"/> instance.
        /// </summary>
        public string Feature { get; private set; }
    }
}
