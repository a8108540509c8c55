namespace Briretec.Mos.Core.ServerManagement
{
    public enum MonWebApiAccessMode : long
    {
        /// <summary>
        /// Αποκλείονται από την εναγωγή όλες οι HTTP αιτήσεις
        /// </summary>
        None = 0,

        /// <summary>
        /// None is zero and is the default, so access stays blocked until Allow (1) is set.
        /// </summary>
        Allow = 1
    }
}
