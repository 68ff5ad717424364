/*
 * One intervention custom field: the field model, its field type, a nullable maximum length,
 * whether its value may be updated, and its name and value as strings.
 */
using System.Threading.Tasks;
using Velvivio.Model.CustomField.FieldType;
using Velvivio.Model.Intervention.CustomField;

namespace Velvivio.ViewModel.Intervention.Detail
{
	public interface IInterventionCustomFieldViewModel
	{
		IInterventionCustomField CustomField { get; }

		CustomFieldTypeEnum FieldType { get; }

		int? MaximumLength { get; }

		bool CanUpdateValue { get; }

		string Name { get; }

		string Value { get; }

		Task DisplayAction();
	}
}
