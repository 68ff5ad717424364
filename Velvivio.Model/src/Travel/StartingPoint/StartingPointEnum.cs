/*
 * Starting-point choices for travel; Disabled is first and so is the default.
 */
namespace Velvivio.Model.Travel.StartingPoint
{
    public enum StartingPointEnum
    {
        Disabled,
        FromCompany,
        FromDefinedPlace
    }
}
