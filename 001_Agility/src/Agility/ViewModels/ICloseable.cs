namespace Agility.ViewModels
{
    /// <summary>
    /// A screen that tells whether its document may be closed (DockSupport).
    /// </summary>
    public interface ICloseable
    {
        bool IsCloseable();
    }
}
