namespace Velvivio.Model.View
{
    /// <summary>
    /// The map of the active interventions.
    /// </summary>
    public interface IInterventionMapView : IView
    {
    }
}
