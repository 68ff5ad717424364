/*
 * Immutable labor price whose constructor also builds Details, styled multi-span text for display.
 * currencyType and canShowPrice are used only there and are not stored. BuildDetails adds a
 * description line and, only when canShowPrice is true, a price-excluding-tax line formatted with
 * the currency symbol. BuildFormattedString skips empty values and writes a newline only between
 * lines that were actually added.
 */
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Types;
using Velvivio.Toolkit.Types;
using System;
using Xamarin.Forms;

using AppResources = Velvivio.Resource.AppResources;

namespace Velvivio.Model.LaborPrice
{
	public class LaborPriceModel : ILaborPrice
	{

		public LaborPriceModel(Guid laborPriceId, string description, CurrencyTypeEnum currencyType, float vat, float price, bool isDefault, bool isDefaultForConnectedUser, bool canShowPrice)
		{
			LaborPriceId = laborPriceId;
			Description = description;
			Vat = vat;
			Price = price;
			IsDefault = isDefault;
			IsDefaultForConnectedUser = isDefaultForConnectedUser;
			Details = BuildDetails(canShowPrice, currencyType, description, price);
		}

		public Guid LaborPriceId { get; }

		public string Description { get; }

		public float Vat { get; }

		public float Price { get; }

		public bool IsDefault { get; }

		public bool IsDefaultForConnectedUser { get; }

		public FormattedString Details { get; }

		private static FormattedString BuildDetails(bool canShowPrice, CurrencyTypeEnum currencyType, string description, float price)
		{
			var formattedString = new FormattedString();
			// isOneAdded records whether the description line was written. The price line
			// therefore gets a leading newline only when something precedes it; with an empty
			// description, the price starts the text.
			var isOneAdded = false;
			isOneAdded |= BuildFormattedString(formattedString, false, AppResources.Description, description);
			if (canShowPrice)
			{
				BuildFormattedString(formattedString, isOneAdded, AppResources.PriceExclTax, price.ToHumanReadable(CurrencyTypeHelper.ToSymbol(currencyType)));
			}

			return formattedString;
		}

		private static bool BuildFormattedString(FormattedString fs, bool addNewLineBefore, string label, string value)
		{
			var color = Color.FromHex("444951");
			// An empty value adds no spans at all, not even the label, and returning false tells
			// the caller nothing was written.
			if (value.IsNullOrEmpty())
			{
				return false;
			}
			if (addNewLineBefore)
			{
				fs.Spans.Add(
					 new Span { Text = Environment.NewLine, FontSize = 12 });
			}

			// Each line is three 12-point spans in one colour: a bold label, a bold " : "
			// separator, then the value in regular weight.
			fs.Spans.Add(
				new Span { FontAttributes = FontAttributes.Bold, Text = label, ForegroundColor = color, FontSize = 12 });
			fs.Spans.Add(
				new Span { FontAttributes = FontAttributes.Bold, Text = " : ", ForegroundColor = color, FontSize = 12 });
			fs.Spans.Add(
				new Span { FontAttributes = FontAttributes.None, Text = value, ForegroundColor = color, FontSize = 12 });
			return true;
		}
	}
}
