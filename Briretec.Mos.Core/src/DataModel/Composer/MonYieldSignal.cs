/*
 * Holds a settable Break flag; each read of New returns a fresh instance.
 */
namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonYieldSignal
    {
        public bool Break { get; set; }

        public static MonYieldSignal New => new MonYieldSignal();
    }
}
