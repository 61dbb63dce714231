namespace Ui.Base
{
    /// <summary>
    /// What a window is opened with; each window has its own options class.
    /// </summary>
    public interface IViewOptions
    {
    }
}
