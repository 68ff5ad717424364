/*
 * Immutable travel package whose constructor also builds a Xamarin.Forms FormattedString for
 * display. The full constructor stores id, description, distance, VAT and price. It then builds
 * Details as a labelled description line and, when canShowPrice is set, a labelled price line
 * formatted with the currency symbol. The short constructor zeroes price and VAT, leaves distance
 * null and shows the description alone as one bold, larger span. EmptyId flags a package created
 * with Guid.Empty.
 */
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Xamarin.Forms;
using System;

namespace Velvivio.Model.Travel
{
    public class TravelPackage : ITravelPackage
    {
        private readonly int? distance;

        /// <summary>
        /// currencyType and canShowPrice are not stored; they only shape Details. VAT and distance
        /// are stored but never appear in Details.
        /// </summary>
        public TravelPackage(Guid travelPackageId, string description, int? distance, CurrencyTypeEnum currencyType, float vat, float price, bool canShowPrice)
        {
            TravelPackageId = travelPackageId;
            Description = description;
            this.distance = distance;
            Vat = vat;
            Price = price;
            Details = BuildDetails(canShowPrice, currencyType, description, price);
        }


        public TravelPackage(Guid travelPackageId, string description)
        {
            TravelPackageId = travelPackageId;
            Description = description;
            distance = null;
            Vat = 0;
            Price = 0;
            Details = BuildDetails(description);
        }


        public Guid TravelPackageId { get; }
        public string Description { get; }
        public int? Distance => distance;
        public float Vat { get; }
        public float Price { get; }
        public FormattedString Details { get; }
        public bool EmptyId => TravelPackageId == Guid.Empty;


        private static FormattedString BuildDetails(bool canShowPrice, CurrencyTypeEnum currencyType, string description, float price)
        {
            var formattedString = new FormattedString();
            // needBreakLine records whether the description line was written, so the price line
            // gets a leading newline only when something precedes it. Example: description "Zone
            // A" with canShowPrice gives 7 spans (label, " : ", value, newline, label, " : ",
            // price). An empty description gives 3 spans, with the price on the first line.
            bool needBreakLine = false;

            needBreakLine |= BuildFormattedString(formattedString, false, AppResources.Description, description);

            if (canShowPrice)
            {
                // The return value is ignored because no line follows the price.
                BuildFormattedString(formattedString, needBreakLine, AppResources.PriceExclTax, price.ToHumanReadable(currencyType.ToSymbol()));
            }

            return formattedString;
        }


        private static FormattedString BuildDetails(string description) => new FormattedString()
        {
            Spans =
            {
                new Span()
                {
                    // Unlike the labelled lines, this is a single span at size 16 with no label.
                    // It has no emptiness check, so it is added even when description is null or
                    // empty.
                    FontAttributes = FontAttributes.Bold,
                    Text = description,
                    ForegroundColor = Color.FromHex("444951"),
                    FontSize = 16,
                },
            }
        };

        /// <summary>
        /// Appends label, " : " and value as three size-12 spans, with label and colon bold and
        /// value regular. When addNewLineBefore is set, a newline span comes first. When
        /// value.IsNullOrEmpty() holds, it adds nothing at all, not even the newline, and returns
        /// false.
        /// </summary>
        private static bool BuildFormattedString(FormattedString fs, bool addNewLineBefore, string label, string value)
        {
            // The local named blue holds the same hex colour as the description-only span. It is
            // applied to the three text spans, while the newline span sets no colour.
            var blue = Color.FromHex("444951");

            if (value.IsNullOrEmpty())
            {
                return false;
            }

            if (addNewLineBefore)
            {
                fs.Spans.Add(new Span()
                {
                    Text = Environment.NewLine,
                    FontSize = 12,
                });
            }

            fs.Spans.Add(new Span()
            {
                FontAttributes = FontAttributes.Bold,
                Text = label,
                ForegroundColor = blue,
                FontSize = 12,
            });
            fs.Spans.Add(new Span()
            {
                FontAttributes = FontAttributes.Bold,
                Text = " : ",
                ForegroundColor = blue,
                FontSize = 12,
            });
            fs.Spans.Add(new Span()
            {
                FontAttributes = FontAttributes.None,
                Text = value,
                ForegroundColor = blue,
                FontSize = 12,
            });

            // True tells the caller that a line was written, which is what sets needBreakLine for
            // the next line.
            return true;
        }
    }
}
