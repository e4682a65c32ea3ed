// Stands in for AndroidX.AppCompat.App.AppCompatActivity of Xamarin.AndroidX.AppCompat: the activity base of the app's screens.
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity()
        {
        }
    }
}
