// Stand-in for Xamarin.Android's runtime class that the generated Resource.designer.cs calls;
// the head runs without Android, so resource ids keep the values they are generated with.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}
