/*
 * A popup set up from the connected user, an intervention and a list of equipment ids; it returns
 * a CustomInitialization.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;

namespace Velvivio.Model.View.Popup
{
    public interface IInterventionEquipmentValidationPopup : IPopup
    {
        CustomInitialization Initialization(IUser connectedUser,
                                            IIntervention intervention,
                                            IList<Guid> equipmentIds);
    }
}
