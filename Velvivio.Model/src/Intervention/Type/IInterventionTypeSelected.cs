/*
 * The type picked for an intervention: name, color and category with an IsMaintenanceType flag,
 * exported as InterventionTypeSelectedRaw.
 */
using Velvivio.Model.Intervention.Raw;

namespace Velvivio.Model.Intervention.Type
{
    public interface IInterventionTypeSelected
    {
        string Name { get; }
        
        string Color { get; }
        
        InterventionTypeCategoryEnum Category { get; }
        
        bool IsMaintenanceType { get; }

        InterventionTypeSelectedRaw ToRaw();
    }
}
