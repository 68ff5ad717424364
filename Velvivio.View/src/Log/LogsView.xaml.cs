/*
 * Logs page that binds to the injected view model and passes its Initialize call straight through,
 * so the view model holds the state.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Log;
using Xamarin.Forms;
namespace Velvivio.View.Log;

public partial class LogsView : ContentPage, ILogsView
{
    private readonly ILogsViewModel _logsViewModel;

    public LogsView(ILogsViewModel logsViewModel)
    {
        InitializeComponent();
        _logsViewModel = logsViewModel;
        BindingContext = logsViewModel;
    }

    public void Initialize() => _logsViewModel.Initialize();
}
