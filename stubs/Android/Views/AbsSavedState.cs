// Stand-in for Android.Views.AbsSavedState: saved view state that keeps its parent class's state.
using System;
using Android.OS;

namespace Android.Views
{
    /// <summary>Base of saved states; keeps the state of the class above.</summary>
    public abstract partial class AbsSavedState : Java.Lang.Object, IParcelable
    {
        /// <summary>The state of a view that keeps nothing.</summary>
        public static readonly AbsSavedState EmptyState = new Empty();

        private AbsSavedState()
        {
        }

        protected AbsSavedState(IParcelable superState)
        {
            if (superState == null) throw new ArgumentNullException(nameof(superState), "superState must not be null");
            SuperState = superState != EmptyState ? superState : null;
        }

        /// <summary>Reads the kept state back from a parcel.</summary>
        protected AbsSavedState(Parcel source) => SuperState = (IParcelable) source.ReadValue(null);

        /// <summary>The state of the class above.</summary>
        public IParcelable SuperState { get; }

        public int DescribeContents() => 0;

        public virtual void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteValue((Java.Lang.Object) SuperState);

        private sealed class Empty : AbsSavedState
        {
        }
    }
}
