namespace Velvivio.Model.View.RgPopup
{
    /// <summary>
    /// A popup shown on the Rg popup stack.
    /// </summary>
    public interface IRgPopup
    {
    }
}
