/*
 * Yields true only for a parent item whose Children list is null or empty and that reports
 * unrealized children. For example, an empty Children list with HasUnrealizedChildren set gives
 * true, and any non-parent value gives false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Velvivio.ViewModel.Catalog;
using Xamarin.Forms;

namespace Velvivio.View.Catalog.Converters
{
	public class ChildrenCountToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is not CatalogParentItemViewModel controlInfo) return false;
			// A loaded, non-empty Children list wins over HasUnrealizedChildren.
			if (controlInfo.Children is {Count: > 0}) return false;

			return controlInfo.HasUnrealizedChildren;
		}

		[SuppressMessage("ReSharper", "ThrowExceptionInUnreachableCode")]
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter only.
			throw new NotImplementedException();
		}
	}
}
