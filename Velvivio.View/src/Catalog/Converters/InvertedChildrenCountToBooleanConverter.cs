/*
 * Yields true when a parent item already has at least one loaded child. This is not the exact
 * negation of ChildrenCountToBooleanConverter: a parent with no children and no unrealized
 * children makes both converters return false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Velvivio.ViewModel.Catalog;
using Xamarin.Forms;

namespace Velvivio.View.Catalog.Converters
{
	public class InvertedChildrenCountToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is CatalogParentItemViewModel controlInfo)) return false;
			return controlInfo.Children != null && controlInfo.Children.Count > 0;
		}

		[SuppressMessage("ReSharper", "ThrowExceptionInUnreachableCode")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter only.
			throw new NotImplementedException();
		}
	}
}
