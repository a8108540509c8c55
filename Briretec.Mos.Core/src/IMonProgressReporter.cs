/*
 * Supplies display text for the reporter passed to server upload, update and restart calls.
 */
namespace Briretec.Mos.Core {
    public interface IMonProgressReporter {
        string GetDisplayText();
    }
}
