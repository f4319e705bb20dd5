/*
 * An image button that keeps two separate values, a checked flag and a StateButtonType, both read
 * from layout attributes, saved and restored with the view's instance state, and each announced
 * through its own event when it changes. The first click on an unchecked button checks it. Further
 * clicks go to NextState, which raises StateChanging instead of changing State itself, so a
 * subclass or a handler decides the next value. Only the checked flag is merged into the drawable
 * state, so selectors can react to android:state_checked.
 */
using System;

using Android.Util;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Runtime;

using Debug = System.Diagnostics.Debug;

using Android.Content.Res;
using Android.Support.V7.Widget;

namespace CoreLibrary.Controls
{
    public class StateButton : AppCompatImageButton, ICheckable
    {
        private StateButtonType _state;
        private bool            _checked;

        public StateButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {            
        }

        public StateButton(Context context) : base(context)
        {
        }

        /// <summary>
        /// Missing attributes fall back to 0, cast to StateButtonType, and to unchecked. Recycle
        /// sits in finally so the TypedArray is returned even if a read throws.
        /// </summary>
        public StateButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray a = context.Theme.ObtainStyledAttributes(
                attrs, Resource.Styleable.StateButton, 0, 0);

            try
            {
                _state   = (StateButtonType)a.GetInteger(Resource.Styleable.StateButton_state,     0);
                _checked =                  a.GetBoolean(Resource.Styleable.StateButton_checked, false);
            }
            finally
            {
                a.Recycle();
            }           
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                // Assigning the current value raises nothing. CheckedChanged fires before the
                // drawable refresh, and handlers may set Checked on other buttons from inside it,
                // which StateButtonsGroup does.
                if (_checked != value)
                {
                    _checked = value;
                    OnCheckedChanged(EventArgs.Empty);
                    RefreshDrawableState();
                }
            }
        }

        public StateButtonType State
        {
            get { return _state; }
            set 
            {
                // As with Checked, an unchanged value raises no StateChanged and causes no redraw.
                if (_state != value)
                {
                    _state = value;                    
                    var e = new StateButtonChangedEventArgs
                    { 
                        State = _state
                    };
                    OnStateChanged(e);
                    RefreshDrawableState();
                }
            }
        }

        public void Toggle()
        {
            Checked = !Checked;
        }

        /// <summary>
        /// The checked flag or NextState is handled before base.PerformClick, so click listeners
        /// already see the new Checked value. For example, an unchecked button becomes checked and
        /// raises CheckedChanged before any listener runs.
        /// </summary>
        public override bool PerformClick()
        {
            if (!_checked)
            {
                Checked = true;
            }
            else
            {
                NextState();
            }
            return base.PerformClick();
        }
        
        // Инициализировать состояние кнопки
        public override int[] OnCreateDrawableState(int extraSpace)
        {
            // One extra slot is requested so MergeDrawableStates has room for StateChecked.
            int[] drawableState = base.OnCreateDrawableState(extraSpace + 1);
            if (_checked)
            {
                MergeDrawableStates(drawableState, StateChecked);
            }
            return drawableState;
        }

        /// <summary>
        /// The default raises StateChanging and leaves State unchanged.
        /// </summary>
        protected virtual void NextState()
        {            
            OnStateChanging(EventArgs.Empty);
        }

        // Сохранить состояние кнопки
        protected override IParcelable OnSaveInstanceState()
        {
            // State is stored as an int because the saved state holds plain values.
            var savedState = new StateSavedState(base.OnSaveInstanceState())
            {
                Checked = Checked,
                State   = (int)State
            };
            return savedState;
        }

        // Восстановить состояние кнопки
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            // Checked is restored before State, so CheckedChanged and then StateChanged are raised
            // if the saved values differ from the current ones. A state saved by another class is
            // passed unchanged to the base.
            var savedState = state as StateSavedState;
            if (savedState != null)
            {
                base.OnRestoreInstanceState(savedState.SuperState);
                Checked = savedState.Checked;
                State = (StateButtonType)savedState.State;
            }
            else
            {
                base.OnRestoreInstanceState(state);
            }
        }

        protected virtual void OnStateChanged(StateButtonChangedEventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        protected virtual void OnStateChanging(EventArgs e)
        {
            StateChanging?.Invoke(this, e);
        }

        public event EventHandler<StateButtonChangedEventArgs> StateChanged;
        public event EventHandler                              CheckedChanged;
        public event EventHandler                              StateChanging;


        // Параметры состояния кнопки
        protected static int[] StateChecked = { Android.Resource.Attribute.StateChecked};
        protected static int[] StateOne     = { Resource.Attribute.state_one   };
        protected static int[] StateTwo     = { Resource.Attribute.state_two   };
        protected static int[] StateThree   = { Resource.Attribute.state_three };
        protected static int[] StateFour    = { Resource.Attribute.state_four  };
        protected static int[] StateFive    = { Resource.Attribute.state_five  };        
    }
}
