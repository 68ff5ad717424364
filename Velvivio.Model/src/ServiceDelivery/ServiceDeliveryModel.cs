/*
 * Builds a service delivery for display. The constructor stores the id, description, VAT and
 * price, and it precomputes Details, a formatted text of lines made of a bold label and a plain
 * value. BuildDetails writes the description line, then writes the price line only when
 * canShowPrice is true. BuildFormattedString's return value tells the next line whether it needs a
 * newline separator. The currency type only shapes the price text and is not kept.
 */
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Toolkit.Extensions;
using System;
using Velvivio.Resource;
using Span = Xamarin.Forms.Span;
using FontAttributes = Xamarin.Forms.FontAttributes;
using FormattedString = Xamarin.Forms.FormattedString;
using Color = Xamarin.Forms.Color;

namespace Velvivio.Model.ServiceDelivery
{
    public class ServiceDeliveryModel : IServiceDelivery
    {
        public ServiceDeliveryModel(
            Guid serviceDeliveryId,
            string description,
            CurrencyTypeEnum currencyType,
            float vat,
            float price,
            bool canShowPrice)
        {
            ServiceDeliveryId = serviceDeliveryId;
            Description = description;
            Vat = vat;
            Price = price;
            Details = BuildDetails(canShowPrice, currencyType, description, price);
        }

        public Guid ServiceDeliveryId { get; }
        public string Description { get; }
        public float Vat { get; }
        public float Price { get; }
        public FormattedString Details { get; }

        private static FormattedString BuildDetails(
            bool canShowPrice,
            CurrencyTypeEnum currencyType,
            string description,
            float price)
        {
            var fs = new FormattedString();
            // Becomes true only after a non-empty description has been written, so the price line
            // gets a leading newline only in that case.
            var hasBeenPreviousFilled = false;

            hasBeenPreviousFilled |= BuildFormattedString(fs, false, AppResources.Description, description);

            if (canShowPrice)
            {
                // Example: with an empty description and the price shown, the result is three
                // spans (label, " : ", price) and no newline. A description "Repair" gives its
                // three spans, then a newline span, then the price's three, seven in all. The
                // return value is ignored here because no line follows.
                BuildFormattedString(fs, hasBeenPreviousFilled, AppResources.PriceExclTax, price.ToHumanReadable(currencyType.ToSymbol()));
            }

            return fs;
        }

        private static bool BuildFormattedString(FormattedString fs, bool addNewLineBefore, string label, string value)
        {
            var labelColor = Color.FromHex("444951");

            // A null or empty value adds no spans and returns false, so no label or separator is
            // left hanging without a value.
            if (value.IsNullOrEmpty()) return false;

            if (addNewLineBefore)
            {
                fs.Spans.Add(new Span { Text = Environment.NewLine, FontSize = 12.0 });
            }

            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = label, ForegroundColor = labelColor, FontSize = 12.0 });
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = " : ", ForegroundColor = labelColor, FontSize = 12.0 });
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.None, Text = value, ForegroundColor = labelColor, FontSize = 12.0 });

            return true;
        }
    }
}
