/*
 * Type categories. Zero is Maintenance, so a default value means Maintenance.
 */
namespace Velvivio.Model.Intervention.Type
{
    public enum InterventionTypeCategoryEnum
    {
        Maintenance = 0,
        Reparation = 1,
        CustomMaintenance = 2,
        Other = 3, 
    }
}
