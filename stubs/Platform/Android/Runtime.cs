// Stand-in for Xamarin.Android's Android.Runtime: the generated Resource.designer.cs files call it.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // On the phone this refreshes the resource ids of library projects; the desktop has none to refresh.
        public static void UpdateIdValues()
        {
        }
    }
}
