#pragma warning disable 1591

namespace TormeVan.Maui {
	
	
	/// <summary>
	///  Fake Resource class to avoid error, see https://stackoverflow.com/a/74716556
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
		
	}
}
#pragma warning restore 1591
