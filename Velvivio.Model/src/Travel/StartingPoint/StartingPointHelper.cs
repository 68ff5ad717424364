/*
 * Maps a starting-point code string onto StartingPointEnum by exact, case-sensitive match against
 * two codes. Any other value, including null, empty or differently cased text, yields Disabled
 * rather than an exception.
 */
namespace Velvivio.Model.Travel.StartingPoint
{
    public static class StartingPointHelper
    {
        const string FromCompany = "from_company";
        const string FromDefinedPlace = "from_defined_place";
        public static StartingPointEnum ToEnum(string startingPoint)
        {
            switch (startingPoint)
            {
                case FromCompany: return StartingPointEnum.FromCompany;
                case FromDefinedPlace: return StartingPointEnum.FromDefinedPlace;
                default: return StartingPointEnum.Disabled;
            }
        }
    }
}
