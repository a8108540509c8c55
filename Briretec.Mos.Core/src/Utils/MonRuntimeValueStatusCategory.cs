namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Good is zero, so an unset category reads as Good.
    /// </summary>
    public enum MonRuntimeValueStatusCategory
    {
        /// <summary>
        /// Η τιμή, αντικατοπτρίζει με ακρίβεια την τιμή στον data source
        /// </summary>
        Good,

        Bad,

        Uncertain
    }
}
