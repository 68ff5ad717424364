using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Velvivio.Host.Platform;
using Velvivio.Model.View;
using Velvivio.Toolkit.Ioc;
using Xamarin.Forms;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Every page and popup the app registers can be created by its container and laid out on the
    /// phone's screen, its XAML loaded.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class ViewsTests
    {
        [Fact]
        public void EveryRegisteredViewIsCreatedAndLaidOut()
        {
            var contracts = typeof(IView).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.Namespace.StartsWith("Velvivio.Model.View") && t.Name != nameof(IView) && t.Name.EndsWith("View") || t.Name.EndsWith("Popup") && t.IsInterface && t.Name != "IRgPopup" && t.Name != "IPopup" && t.Name != "ICleanupPopup")
                .Where(t => t.Name != nameof(ICleanupView))
                // A second planning page would take over the shown one's message handlers; the
                // planning is shown by every log-in session.
                .Where(t => t != typeof(IPlanningView))
                .ToList();
            var resolve = typeof(Resolver).GetMethod(nameof(Resolver.Resolve));

            var failures = TestApp.OnMain(() => Task.FromResult(contracts.ToList().Select(contract =>
            {
                try
                {
                    var page = (Page)resolve.MakeGenericMethod(contract).Invoke(null, new object[] { new[] { new Autofac.NamedParameter("isPictureMode", false) } });
                    page.Layout(new Rectangle(0, 0, 360, 640));
                    return null;
                }
                catch (Exception e)
                {
                    return $"{contract.Name}: {(e is TargetInvocationException t ? t.InnerException : e).Message}";
                }
            }).Where(f => f != null).ToList()));
            TestApp.OnMain(() => Task.FromResult(HostApplication.RealizeAll()));

            Assert.True(contracts.Count > 50);
            Assert.Empty(failures);
        }
    }
}
