/*
 * Wraps a Xamarin.Forms NavigationPage handed over through Init, pushing IView pages and IPopup
 * modals and popping them. Generic members identify views by type: ReplaceAsync,
 * GetIndexOfPreviousViewOf, and the IsLast checks on the top page or modal.
 */
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.Service.Navigation
{
  public interface INavigationContainer
  {
    void Init(NavigationPage navigation);

    int GetIndexOfPreviousViewOf<T>();

    Task PushAsync(IView view, bool animated = true);

    Task ReplaceAsync<T>(IView view, bool animated = true) where T : class;

    Task PopAsync(int popCounter);

    Task PopModalAsync(int popCounter);

    Task PushModalAsync(IPopup view);

    Task PopModalAsync();

    Task PopToRootAsync(bool animated = true);

    bool IsLast<T1>() where T1 : class;

    bool IsLast<T1, T2>() where T1 : class where T2 : class;

    bool IsLastModal<T>() where T : class;
  }
}
