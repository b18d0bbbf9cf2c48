#pragma warning disable 1591

namespace LanraTec.Event.Droid {

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {

		public class Transition {

			// aapt resource value: 0x7f060000
			public const int change_image_transform = 2131099648;

			// aapt resource value: 0x7f060001
			public const int explode = 2131099649;

			static Transition()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Transition()
			{
			}
		}

		public partial class Style {

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

		public class Xml {

			// aapt resource value: 0x7f080000
			public const int Empty = 2131230720;

			// aapt resource value: 0x7f080001
			public const int preferences = 2131230721;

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
