/*
 * Sets item offsets from a flag set of sides, giving each flagged side dividerSize. When a span
 * count is given, left and right margins depend instead on the item's column, taken as its adapter
 * position modulo the span count.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters
{
    public class MarginItemDecoration : RecyclerView.ItemDecoration
    {
        private int _dividerSize;
        private int? _spanCount = null;
        private DecorationMargin _decorationMargin;

        /// <summary>
        /// Without explicit flags, all four sides get the margin.
        /// </summary>
        public MarginItemDecoration(int dividerSize)
        {
            _dividerSize = dividerSize;
            _decorationMargin = DecorationMargin.Top | DecorationMargin.Left | DecorationMargin.Right | DecorationMargin.Bottom;
        }
        
        public MarginItemDecoration(int dividerSize,DecorationMargin decorationMargin)
        {
            _dividerSize = dividerSize;
            _decorationMargin = decorationMargin;
        }

        public MarginItemDecoration(int dividerSize,DecorationMargin decorationMargin, int spanCount)
        {
            _dividerSize = dividerSize;
            _decorationMargin = decorationMargin;
            _spanCount = spanCount;
        }
        public override void GetItemOffsets(Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {

            // The First flag gives only the first item a top margin. It has no visible effect when
            // Top is also set, because Top then sets the same value for every item.
            if (parent.GetChildAdapterPosition(view) == 0 && _decorationMargin.HasFlag(DecorationMargin.First))
            {
                outRect.Top = _dividerSize;
            }
         
            if (_decorationMargin.HasFlag(DecorationMargin.Top))
            {
                outRect.Top = _dividerSize;
            }

            // Without a span count, the item's column is ignored and each flagged side is set in
            // full.
            if (_decorationMargin.HasFlag(DecorationMargin.Left) && !_spanCount.HasValue)
            {
                outRect.Left = _dividerSize;
            }
           
            if (_decorationMargin.HasFlag(DecorationMargin.Right) && !_spanCount.HasValue)
            {
                outRect.Right = _dividerSize;
            }
             
            // Left/Right with SpanCount
            if (_decorationMargin.HasFlag(DecorationMargin.Right) && _spanCount.HasValue)
            {
                var index = parent.GetChildAdapterPosition(view);
           
                // With _spanCount 2, odd positions get the full right margin and even ones half;
                // for example, a size of 10 gives 5 and 10.
                if (index % _spanCount == _spanCount - 1)
                {
                    outRect.Right = _dividerSize;
                }else
                {
                    outRect.Right = _dividerSize / 2;
                }
            }
            
            if (_decorationMargin.HasFlag(DecorationMargin.Left) && _spanCount.HasValue)
            {
                // With _spanCount 2 and size 10, position 1 (remainder 1) gets left 5, while
                // positions 0, 2 and 4 get left 10. For larger span counts, only remainder 1 gets
                // the half margin.
                var index = parent.GetChildAdapterPosition(view);
                
                if (index % _spanCount != 1)
                {
                    outRect.Left = _dividerSize;
                }else
                {
                    outRect.Left = _dividerSize / 2;
                }
            }
            
            // Sides whose flag is not set are left as they are in outRect.
            if (_decorationMargin.HasFlag(DecorationMargin.Bottom))
            {
                outRect.Bottom = _dividerSize;
            }
        }
    }
}
