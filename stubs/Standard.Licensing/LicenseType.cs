// Stand-in for Standard.Licensing (not served here): the kinds of license a license file names.
namespace Standard.Licensing
{
    /// <summary>
    /// The kind of a license: a trial ends at its expiration date, a standard license does not.
    /// </summary>
    public enum LicenseType
    {
        Trial = 1,
        Standard = 2
    }
}
