#pragma warning disable 1591

namespace JaldaVex.Droid
{
	/// <summary>
	/// Helper class that provides access to all Xml resources in the application.
	/// </summary>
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
	}
}
#pragma warning restore 1591
