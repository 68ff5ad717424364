#pragma warning disable 1591

namespace Velvivio.Droid {

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {

		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Boolean {
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int enable_system_alarm_service_default = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int enable_system_foreground_service_default = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int enable_system_job_service_default = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int is_tablet = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int mtrl_btn_textappearance_all_caps = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int workmanager_test_configuration = 2130968584;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public partial class Color {
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension {
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f0700de
			public const int eye = 2131165406;
			
			// aapt resource value: 0x7f0700df
			public const int eye_slash = 2131165407;
			
			// aapt resource value: 0x7f0700f9
			public const int ic_clear = 2131165433;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public class Xml {
			
			// aapt resource value: 0x7f110000
			public const int image_share_filepaths = 2131820544;
			
			// aapt resource value: 0x7f110001
			public const int network_security_config = 2131820545;
			
			// aapt resource value: 0x7f110002
			public const int provider_paths = 2131820546;
			
			// aapt resource value: 0x7f110003
			public const int xamarin_essentials_fileprovider_file_paths = 2131820547;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
