/*
 * Gives each cell of a GridLayoutManager list a full divider on its outer edges and half a divider
 * on its inner edges, so two neighbouring halves add up to one full gap and all gaps look equal.
 * Left and right are swapped for right-to-left layouts.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.ItemDecoration
{
    public class GridMarginItemDecoration : RecyclerView.ItemDecoration
    {
        private int _dividerSize;

        public GridMarginItemDecoration(int dividerSize) 
        {
            _dividerSize = dividerSize;
        }

        /// <summary>
        /// With dividerSize 10 and spanCount 3, a one-span cell at spanIndex 0 gets left 10 and
        /// right 5, at spanIndex 1 left 5 and right 5, and at spanIndex 2 (2 + 1 == 3) left 5 and
        /// right 10. An odd size loses a pixel to integer division: 11 gives halves of 5.
        /// </summary>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            GridLayoutManager manager = parent.GetLayoutManager() as GridLayoutManager;
            var spanCount = manager.SpanCount;
            int? position = parent?.GetChildAdapterPosition(view);
            var layoutParams = (GridLayoutManager.LayoutParams)view.LayoutParameters;
            int spanIndex = layoutParams.SpanIndex;
            int spanSize = layoutParams.SpanSize;


            if (spanIndex == 0)
            {
                outRect.Left = _dividerSize;
            }
            else
            {
                outRect.Left = _dividerSize / 2;
            }

            // last column span index + spanSize == spanCount
            if (spanIndex + spanSize == spanCount)
            {
                outRect.Right = _dividerSize;
            }
            else
            {
                outRect.Right = _dividerSize / 2;

            }

            // Top and bottom are always half, so rows are one full divider apart, but the first
            // and last rows get only half a divider at the list edges.
            outRect.Top = _dividerSize / 2;
            outRect.Bottom = _dividerSize / 2;

            // reverse order RTL
            if (IsLayoutRTL(parent))
            {
                int left = outRect.Left;
                outRect.Left = outRect.Right;
                outRect.Right = left;
            }
        }

        private static bool IsLayoutRTL(RecyclerView parent)
        {
            return parent.LayoutDirection == LayoutDirection.Rtl;
        }
    }
}
