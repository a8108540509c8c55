namespace Briretec.Mos.Core.Localization
{
    /// <summary>
    /// The resource type that DisplayNameResource attributes name for the display names of their
    /// members.
    /// </summary>
    public static class LocalizationResources
    {
    }
}
