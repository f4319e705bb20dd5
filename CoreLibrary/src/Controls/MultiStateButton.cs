/*
 * Button that cycles through up to five states on each NextState call and shows the current one as
 * a drawable state, so selectors can style each state. The limit comes from the maxStates XML
 * attribute, defaulting to five, or from MaxStates. Changing the limit resets an out-of-range
 * state and refreshes the drawable.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace CoreLibrary.Controls
{
    public class MultiStateButton : StateButton
    {
        public MultiStateButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MultiStateButton(Context context) : base(context)
        {
        }

        public MultiStateButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.MultiStateButton, 0, 0);
            try
            {
                // The XML value is stored directly in the field, without going through the
                // MaxStates setter.
                _maxStates = a.GetInteger(Resource.Styleable.MultiStateButton_maxStates, MAX_STATES);
            }
            finally
            {
                a.Recycle();
            }
        }

        private const int MAX_STATES = 5;

        public int MaxStates
        {
            get => _maxStates;
            set
            {
                if (_maxStates != value)
                {
                    _maxStates = value;
                    // Values above five are lowered to five, because only five state arrays are
                    // merged below.
                    if (_maxStates > MAX_STATES)
                    {
                        _maxStates = MAX_STATES;
                    }
                    // With a new limit of 2, a state whose int value is 2 or more is reset to One.
                    if ((int) State > _maxStates - 1)
                    {
                        State = StateButtonType.One;
                    }
                    RefreshDrawableState();
                }
            }
        }

        private int _maxStates;

        public override int[] OnCreateDrawableState(int extraSpace)
        {
            // One extra slot is reserved for the single state array merged below.
            var drawableState = base.OnCreateDrawableState(extraSpace + 1);
            switch (State)
            {
                case StateButtonType.One:
                    View.MergeDrawableStates(drawableState, StateOne);
                    break;
                case StateButtonType.Two:
                    View.MergeDrawableStates(drawableState, StateTwo);
                    break;
                case StateButtonType.Three:
                    View.MergeDrawableStates(drawableState, StateThree);
                    break;
                case StateButtonType.Four:
                    View.MergeDrawableStates(drawableState, StateFour);
                    break;
                case StateButtonType.Five:
                    View.MergeDrawableStates(drawableState, StateFive);
                    break;
            }

            return drawableState;
        }

        protected override void NextState()
        {
            base.NextState();
            // Wraps around. With MaxStates 3, a state whose int value is 2 gives index 3, and the
            // state goes back to enum value 0.
            var index = (int) State + 1;
            if (index >= MaxStates)
            {
                index = 0;
            }
            State = (StateButtonType) index;
        }
    }
}
