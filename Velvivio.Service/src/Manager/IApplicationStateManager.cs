/*
 * Exposes a settable flag for whether the application is in the foreground.
 */
namespace Velvivio.Service.Manager
{
  public interface IApplicationStateManager
  { 
    bool IsForeground { get; set; }
  }
}
