namespace Briretec.Mos.Core.Tags
{
    /// <summary>
    /// StatusValue is zero, so by default a change in the timestamp alone does not activate
    /// collection.
    /// </summary>
    public enum MonChangeTrigger : long
    {
        /// <summary>
        /// Αλλαγή στην τιμή ή στο status θέτει τη συλλογή σε ενεργή κατάσταση
        /// </summary>
        StatusValue,

        /// <summary>
        /// Αλλαγή στην τιμή, στο status ή στο source timestamp θέτει τη συλλογή σε
        /// ενεργή κατάσταση
        /// </summary>
        StatusValueTimestamp
    }
}
