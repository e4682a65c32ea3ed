/*
 * Named margin constants; First is 24, eight more than Left's 16.
 */
using Android.Graphics;
using Android.OS;
using AndroidX.RecyclerView.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters
{
    public enum DecorationMargin
    {
        First = 16 + 8,
        Left = 16,
        Right = 4,
        Top = 2,
        Bottom = 8,
    }
}
