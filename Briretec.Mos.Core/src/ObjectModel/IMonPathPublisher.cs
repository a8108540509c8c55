namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An object whose path is a part of the paths of its children: when its path changes, the
    /// children that observe paths are told (<see cref="IMonPathObserver"/>).
    /// </summary>
    public interface IMonPathPublisher
    {
    }
}
