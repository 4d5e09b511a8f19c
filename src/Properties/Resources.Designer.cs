namespace DllRegister.Properties
{
	/// <summary>
	/// A strongly-typed resource class for looking up the images in Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("DllRegister.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Drawing.Bitmap info {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("info"))); }
		}

		internal static global::System.Drawing.Bitmap left {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("left"))); }
		}

		internal static global::System.Drawing.Bitmap right {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("right"))); }
		}
	}
}
