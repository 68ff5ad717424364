namespace Velvivio.Toolkit.Page
{
    /// <summary>
    /// The page that dialogs are shown on. It has no members of its own: DialogService expects the
    /// implementation to be an IDialogService as well, as PageProxy is.
    /// </summary>
    public interface IPage
    {
    }
}
