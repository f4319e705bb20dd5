/*
 * Saved-state parcel holding a button's checked flag and numeric state on top of the base saved
 * state. WriteToParcel and the private parcel constructor must read and write fields in the same
 * order: State, then Checked. The exported CREATOR field lets the Android runtime find the creator
 * that rebuilds the object from a parcel.
 */
using Android.OS;

using Android.Support.V7.Preferences;

namespace CoreLibrary.Controls
{
    public class StateSavedState : Preference.BaseSavedState
    {
        public bool Checked { get; set; }

        public int State { get; set; }

        public StateSavedState(IParcelable superState) : base(superState)
        {
        }

        private StateSavedState(Parcel parcel) : base(parcel)
        {
            State = parcel.ReadInt();
            // Checked is written with WriteValue as a boxed boolean, so it is read back the same
            // way and cast.
            Checked = (bool) parcel.ReadValue(null);
        }

        public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            base.WriteToParcel(dest, flags);

            dest.WriteInt(State);
            dest.WriteValue(Checked);
        }

        [Java.Interop.ExportField("CREATOR")]
        public static StateSavedStateCreator InitializeCreator()
        {
            return new StateSavedStateCreator();
        }

        public class StateSavedStateCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source)
            {
                return new StateSavedState(source);
            }

            public Java.Lang.Object[] NewArray(int size)
            {
                return new StateSavedState[size];
            }
        }
    }
}
