#pragma warning disable 1591

namespace EldaDor.Droid {
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

        public partial class Styleable
        {

            private Styleable()
            {
            }
        }

        public class Xml
        {

            // aapt resource value: 0x7f0f0000
            public const int image_share_filepaths = 2131755008;

            // aapt resource value: 0x7f0f0001
            public const int standalone_badge = 2131755009;

            // aapt resource value: 0x7f0f0002
            public const int standalone_badge_gravity_bottom_end = 2131755010;

            // aapt resource value: 0x7f0f0003
            public const int standalone_badge_gravity_bottom_start = 2131755011;

            // aapt resource value: 0x7f0f0004
            public const int standalone_badge_gravity_top_start = 2131755012;

            // aapt resource value: 0x7f0f0005
            public const int standalone_badge_offset = 2131755013;

            // aapt resource value: 0x7f0f0006
            public const int xamarin_essentials_fileprovider_file_paths = 2131755014;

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
