using System.Threading.Tasks;

namespace Velvivio.Toolkit.ViewModel
{
    /// <summary>
    /// A view model that is made ready by two arguments before its view is shown.
    /// </summary>
    public interface IInitializable<in T1, in T2>
    {
        Task Initialize(T1 first, T2 second);
    }
}
