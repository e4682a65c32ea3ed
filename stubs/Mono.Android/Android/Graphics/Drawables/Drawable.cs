// Stands in for Android.Graphics.Drawables of Mono.Android: drawables from resources (one constant state per resource id) and bitmaps.
using System.Collections.Generic;
using AndroidHost.Ui;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        private static readonly Dictionary<int, ResourceState> states = new Dictionary<int, ResourceState>();

        /// <summary>
        /// The resource it was made from; 0 for one made in code.
        /// </summary>
        internal int ResourceId { get; private set; }

        internal static Drawable FromResource(int id)
        {
            if (!ResourceTable.IsType(id, "drawable") && !ResourceTable.IsType(id, "mipmap") && !ResourceTable.IsType(id, "color"))
            {
                throw ResourceTable.NotFound(id);
            }
            ResourceState state;
            lock (states)
            {
                if (!states.TryGetValue(id, out state))
                {
                    state = new ResourceState(id);
                    states[id] = state;
                }
            }
            return state.NewDrawable();
        }

        /// <summary>
        /// Drawables of the same resource share one state.
        /// </summary>
        public virtual ConstantState GetConstantState()
        {
            return null;
        }

        public override string ToString()
        {
            return ResourceId == 0 ? GetType().Name : ResourceTable.NameOf(ResourceId);
        }

        public abstract partial class ConstantState : Java.Lang.Object
        {
            public abstract Drawable NewDrawable();
        }

        private sealed class ResourceState : ConstantState
        {
            private readonly int id;

            public ResourceState(int id)
            {
                this.id = id;
            }

            public override Drawable NewDrawable()
            {
                return new ResourceDrawable(this) { ResourceId = id };
            }
        }

        private sealed class ResourceDrawable : Drawable
        {
            private readonly ResourceState state;

            public ResourceDrawable(ResourceState state)
            {
                this.state = state;
            }

            public override ConstantState GetConstantState()
            {
                return state;
            }
        }
    }

    public partial class BitmapDrawable : Drawable
    {
        /// <summary>
        /// res is ignored, and GetConstantState stays null. Android's BitmapDrawable takes its
        /// density from res and returns a state that shares the bitmap.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
