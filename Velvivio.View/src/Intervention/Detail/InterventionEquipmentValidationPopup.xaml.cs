/*
 * A thin page whose binding context is the equipment validation view model. Initialization passes
 * the connected user, intervention and equipment ids straight to that view model and returns its
 * CustomInitialization unchanged, so all validation behaviour lives in the view model.
 */
using System;
using System.Collections.Generic;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionEquipmentValidationPopup : ContentPage, IInterventionEquipmentValidationPopup
    {
        private readonly IInterventionEquipmentValidationViewModel _equipmentValidationViewModel;

        public InterventionEquipmentValidationPopup(IInterventionEquipmentValidationViewModel equipmentValidationViewModel)
        {
            InitializeComponent();
            _equipmentValidationViewModel = equipmentValidationViewModel;
            BindingContext = _equipmentValidationViewModel;
        }

        public CustomInitialization Initialization(IUser connectedUser, IIntervention intervention, IList<Guid> equipmentIds)
        {
            return _equipmentValidationViewModel.Initialization(connectedUser, intervention, equipmentIds);
        }
    }
}
