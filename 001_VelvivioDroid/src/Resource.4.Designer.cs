#pragma warning disable 1591

namespace Velvivio.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		public partial class Dimension {
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Dimension() {
			}
		}
	}
}
#pragma warning restore 1591
