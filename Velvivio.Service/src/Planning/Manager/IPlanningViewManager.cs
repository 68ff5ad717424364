/*
 * Holds the currently selected planning view, which can be read and set.
 */
using Velvivio.Toolkit.Planning;

namespace Velvivio.Service.Planning.Manager
{
  public interface IPlanningViewManager
  {
    PlanningViewEnum CurrentView { get; set; }
  }
}
