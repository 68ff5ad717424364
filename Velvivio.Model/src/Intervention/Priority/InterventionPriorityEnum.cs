/*
 * Priority levels numbered from Normal at 1 to High at 3. Zero is Unknown.
 */
namespace Velvivio.Model.Intervention.Priority
{
    public enum InterventionPriorityEnum
    {
        Unknown = 0,
        Normal = 1, 
        Medium = 2, 
        High = 3
    }
}
