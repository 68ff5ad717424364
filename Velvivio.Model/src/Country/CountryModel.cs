/*
 * Country entry with display name, region code and dialing code; the constructor builds an
 * embedded SVG flag resource path from the region, so "fr" points to Flags.fr.svg.
 */
namespace Velvivio.Model.Country
{
    public class CountryModel
    {
        public CountryModel(string name, string region, int code)
        {
            Name = name;
            Region = region;
            Code = code;
            FlagResourceId = $"resource://Velvivio.Toolkit.Country.Flags.{region}.svg?assembly=Velvivio.Toolkit";
        }

        public string Name { get; }

        public string Region { get; }

        public int Code { get; }

        public string FlagResourceId { get; }
    }
}
