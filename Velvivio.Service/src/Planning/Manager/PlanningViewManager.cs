/*
 * Holds the planning screen's current view mode as mutable state, starting at Month.
 */
using Velvivio.Toolkit.Planning;

namespace Velvivio.Service.Planning.Manager
{
    public class PlanningViewManager : IPlanningViewManager
    {
        public PlanningViewManager()
        {
            CurrentView = PlanningViewEnum.Month;
        }

        public PlanningViewEnum CurrentView { get; set; }
    }
}
