/*
 * The equipment category view is set up by one parameterless call.
 */
namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentCategoryView : IView
    {
        void Initialize();
    }
}
