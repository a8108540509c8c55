/*
 * Bundles how a new instance is validated, where it came from and how far it is from its origin.
 * The constructor is private, so the four factory methods are the only way to build one.
 */
namespace Briretec.Mos.Core.ObjectModel
{
    public class MonInstanceOptions
    {
        public static MonInstanceOptions AsPrototyped()
        {
            return new MonInstanceOptions(MonValidationMode.Deferred, MonOriginType.New, -1);
        }

        public static MonInstanceOptions AsNew()
        {
            return new MonInstanceOptions(MonValidationMode.Immediately, MonOriginType.New, -1);
        }

        public static MonInstanceOptions AsJson()
        {
            return new MonInstanceOptions(MonValidationMode.Ignored, MonOriginType.Json, -1);
        }

        /// <summary>
        /// Only copies take a depth from the caller, default 0; the other factories store -1.
        /// </summary>
        public static MonInstanceOptions AsCopy(int depth = 0)
        {
            return new MonInstanceOptions(MonValidationMode.Ignored, MonOriginType.Based, depth);
        }

        private MonInstanceOptions(MonValidationMode validationMode, MonOriginType originType, int depthFromOrigin)
        {
            this.ValidationMode = validationMode;
            this.OriginType = originType;
            this.DepthFromOrigin = depthFromOrigin;
        }

        /// <summary>
        /// Returns a separate instance, so setting properties on the clone leaves this one
        /// unchanged.
        /// </summary>
        public MonInstanceOptions Clone()
        {
            return new MonInstanceOptions(this.ValidationMode, this.OriginType, this.DepthFromOrigin);
        }

        public MonValidationMode ValidationMode { get; set; }
        public MonOriginType OriginType { get; set; }
        public int DepthFromOrigin { get; set; }
    }
}
