/*
 * Any change to the bound IsExpandable value, whatever its type, asks the cell to resize on iOS
 * only. Other platforms ignore the change.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace Velvivio.View.Controls
{
	// viewcell with property that forces a re-evaluation of its height
	public class ViewCellExpandable : ViewCell
	{
		/// <summary>
		/// Typed as object so that any bound value can serve as the trigger.
		/// </summary>
		public object IsExpandable
		{
			get => GetValue(IsExpandableProperty);
			set => SetValue(IsExpandableProperty, value);
		}

		[SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
		private static void OnIsExpandableChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// On iOS, ForceUpdateSize makes the cell recompute its height. Other platforms return
			// here.
			if (Device.RuntimePlatform != Device.iOS) return;
			((ViewCellExpandable) bindable).ForceUpdateSize();
		}

		/// <summary>
		/// The default is null. OnIsExpandableChanged runs on each change of the bound value.
		/// </summary>
		public static readonly BindableProperty IsExpandableProperty =
			BindableProperty.Create(nameof(IsExpandable), typeof(object), typeof(ViewCellExpandable), null,
				propertyChanged: OnIsExpandableChanged);
	}
}
