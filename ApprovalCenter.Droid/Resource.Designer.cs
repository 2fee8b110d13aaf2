#pragma warning disable 1591

namespace ApprovalCenter.Droid
{
	public partial class Resource
	{
		
		public partial class Styleable
		{
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
		
		public class Layout
		{
			
			public const int Tabbar = 2131427328;
			
			public const int Toolbar = 2131427329;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class Style
		{
			
			public const int MainTheme = 2131689472;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public class Xml
		{
			
			// aapt resource value: 0x7f100000
			public const int file_paths = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int image_share_filepaths = 2131755009;
			
			// aapt resource value: 0x7f100002
			public const int xamarin_essentials_fileprovider_file_paths = 2131755010;
			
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
