/*
 * Full intervention type settings: name, color, category and default flag, plus time-spent
 * calculation with rounding units and an optional minimum. It also holds a VAT rate type with a
 * list of float rates, and SMS and synchronization flags. RoundedUnitType and
 * RoundedUnitTypeOffered share one enum.
 */
using System.Collections.Generic;

namespace Velvivio.Model.Intervention.Type
{
    public interface IInterventionType
    {
        string Name { get; }
        
        string Color { get; }
        
        InterventionTypeCategoryEnum Category { get; }
        
        bool IsDefault { get; }
        
        bool NotAddTravelPackage { get; }
        
        CalculatingTimeSpentTypeEnum CalculatingTimeSpentType { get; }
        
        RoundedUnitTypeEnum RoundedUnitType { get; }

        int? MinimumTimeSpent { get; }
        
        RoundedUnitTypeEnum RoundedUnitTypeOffered { get; }
        
        VatRateTypeEnum VatRateType { get; }
        
        IList<float> Vat { get; }
        
        bool IsSmsNotificationEnabled { get; }
        
        bool IsSynchronizationEnabled { get; }
    }
}
