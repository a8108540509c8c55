namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Marks a type that has members with <see cref="MonJsonMemberSettingsAttribute"/>; the type
    /// and the attribute always go together.
    /// </summary>
    public interface IMonContainsJsonMemberSettings
    {
    }
}
