/*
 * The equipment mark view is set up by one parameterless call.
 */
namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentMarkView : IView
    {
        void Initialize();
    }
}
