/*
 * Integer codes that name the kind of content in a ShareSDK share, as constants in the
 * cn.sharesdk.unity3d namespace.
 */
using cn.sharesdk.unity3d;

namespace cn.sharesdk.unity3d {
	public class ContentType {

		public const int Auto = 0;
		public const int Text = 1;
		public const int Image = 2;
		public const int Webpage = 4;
		public const int Music = 5;
		public const int Video = 6;
		public const int App = 7;
		public const int File = 8;
		public const int Emoji = 9;
		public const int MiniProgram = 10;
	}

}
