/*
 * The equipment type view is set up from a mark's id and its name.
 */
using System;

namespace Velvivio.Model.View
{
    public interface ICustomerEquipmentTypeView : IView
    {
        void Initialize(Guid markId, string markName);
    }
}
