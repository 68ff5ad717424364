/*
 * Time-spent calculation modes. Zero is Real, so a default value is Real, and Unknown is 3.
 */
namespace Velvivio.Model.Intervention.Type
{
    public enum CalculatingTimeSpentTypeEnum
    {
        Real = 0,
        Custom = 1,
        NotCalculated = 2,
        Unknown = 3
    }
}
