/*
 * A GridLayoutManager whose layout pass catches any exception thrown by the base OnLayoutChildren
 * and discards it, so the exception is never passed on to the RecyclerView.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using System;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters
{
    public class MyGridLayoutManager : GridLayoutManager
    {
        public MyGridLayoutManager(Context context, int spanSize) : base(context, spanSize)
        {
            
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            try
            {
                base.OnLayoutChildren(recycler, state);
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }
    }
}
