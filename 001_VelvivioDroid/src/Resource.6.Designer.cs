#pragma warning disable 1591

namespace Velvivio.Droid
{

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{

		public partial class Styleable
		{
			private Styleable()
			{
			}
		}

		public class Xml
		{

			// aapt resource value: 0x7f110000
			public const int image_share_filepaths = 2131820544;

			// aapt resource value: 0x7f110001
			public const int network_security_config = 2131820545;

			// aapt resource value: 0x7f110002
			public const int provider_paths = 2131820546;

			// aapt resource value: 0x7f110003
			public const int xamarin_essentials_fileprovider_file_paths = 2131820547;

			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
