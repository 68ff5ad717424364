/*
 * Creates a custom field view model. The field type, nullable maximum length and update flag
 * passed in match its read-only properties.
 */
using Velvivio.Model.CustomField.FieldType;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.ViewModel.Intervention.Detail;

namespace Velvivio.ViewModel.Intervention.Factory
{
	public interface IInterventionCustomFieldViewModelFactory
	{
		IInterventionCustomFieldViewModel CreateViewModel(IInterventionCustomField customField, CustomFieldTypeEnum fieldType, int? maximumLength, bool canUpdateValue);
	}
}
