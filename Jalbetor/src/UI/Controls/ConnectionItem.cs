/*
 * Shows one device connection as a row: a type icon, an online-status icon, four labelled fields,
 * and delete and test buttons. The constructor stores the connection state once, inflates the row
 * layout, then picks the type icon and wires both buttons. Update(Connection) then refreshes the
 * fields, status icon, opacity and button availability each time it is called. A null connection
 * shows zeroed placeholders at half opacity with both buttons disabled. Until Update runs, the
 * views keep whatever the inflated layout defines.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Jalbetor.Classes;

namespace Jalbetor.UI.Controls
{
    public class ConnectionItem : RelativeLayout
    {
        /// <summary>
        /// Fixed at construction. It chooses the type icon in InitWidget and is the argument every
        /// DoTest call receives.
        /// </summary>
        private readonly DeviceConnectionState _state;

        private ImageView _iconType;
        private ImageView _iconStatus;
        private TextView  _fieldIp;
        private TextView  _fieldMac;
        private TextView  _fieldSerial;
        private TextView  _fieldVersion;

        private SingleIconButton _deleteBtn;
        private SingleIconButton _testBtn;
        
        #region Events

        public event Action          Deleted;
        public event Action<DeviceConnectionState> DoTest;

        #endregion

        /* ------------------------------------ Constructor ---------------------------------------*/

        public ConnectionItem(Context context, DeviceConnectionState state) : base(context)
        {
            _state = state;
            
            InitLayout();
            InitWidget();
        }

        protected void InitLayout()
        {
            // Passing this as the root attaches the inflated children directly to this
            // RelativeLayout, so the FindViewById calls below search the row's own subtree.
            Inflate(Context, Resource.Layout.connection_item, this);

            _iconType   = FindViewById<ImageView>(Resource.Id.connection_item_type);
            _iconStatus = FindViewById<ImageView>(Resource.Id.connection_item_status);

            _fieldIp      = FindViewById<TextView>(Resource.Id.connection_item_ip);
            _fieldMac     = FindViewById<TextView>(Resource.Id.connection_item_mac);
            _fieldSerial  = FindViewById<TextView>(Resource.Id.connection_item_serial);
            _fieldVersion = FindViewById<TextView>(Resource.Id.connection_item_version);

            _deleteBtn  = FindViewById<SingleIconButton>(Resource.Id.connection_item_delete_btn);
            _testBtn    = FindViewById<SingleIconButton>(Resource.Id.connection_item_test_btn);
        }

        protected void InitWidget()
        {
            // Server/Client icon
            var typeResId = Resource.Drawable.icon_server;
            // typeResId starts as the server icon, so any state other than Slave, including
            // unlisted values, falls through to the server icon.
            switch (_state)
            {
                case DeviceConnectionState.Master: typeResId = Resource.Drawable.icon_server; break;
                case DeviceConnectionState.Slave:  typeResId = Resource.Drawable.icon_client; break;
            }
            _iconType.SetImageResource(typeResId);
            
            // Delete button
            _deleteBtn.Click += (a, b) =>
            {
                // Deleted carries no argument, so a listener has to know which row it subscribed
                // to.
                Deleted?.Invoke();
            };
            
            // Test button
            _testBtn.Click += (a, b) =>
            {
                // Sends the state captured at construction, not the data from the last Update
                // call.
                DoTest?.Invoke(_state);
            };
        }

        /// <summary>
        /// Can be called repeatedly. Each call rebuilds all four spans from scratch and overwrites
        /// the previous text, opacity, status icon and button state.
        /// </summary>
        public void Update(Connection value)
        {
            // Edit text
            var alpha = 0.5f;
            var online = false;
            var ipText = "IP: 0.0.0.0";
            var macText = "MAC: 00:00:00:00:00:00";
            var serialText = "SN: 00000";
            var versionText = "V: 0 | 0 | 0 | 0";
            var isSet = false;

            // With null, the placeholder defaults stay, so the row fades to 0.5 alpha, shows
            // offline, and the buttons below are disabled.
            if (value != null)
            {
                alpha = 1f;
                ipText = "IP: " + value.IP;
                macText = "MAC: " + value.Mac;
                serialText = "SN: " + value.Serial;
                versionText = "V: " + value.Version;
                online = value.IsOnline;
                isSet = true;
            }

            Alpha = alpha;

            // Format
            var spanIp = new SpannableString(ipText);
            spanIp.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 
                4, 
                spanIp.Length(), 
                SpanTypes.ExclusiveExclusive);
            _fieldIp.SetText(spanIp, TextView.BufferType.Spannable);
            
            var spanMac = new SpannableString(macText);
            // Starts at 5, the length of "MAC: ", so the label stays regular and the address is
            // bold.
            spanMac.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 
                5, 
                spanMac.Length(), 
                SpanTypes.ExclusiveExclusive);
            _fieldMac.SetText(spanMac, TextView.BufferType.Spannable);

            var spanSerial= new SpannableString(serialText);
            // Starts at 4, the length of "SN: ".
            spanSerial.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 
                4, 
                spanSerial.Length(), 
                SpanTypes.ExclusiveExclusive);
            _fieldSerial.SetText(spanSerial, TextView.BufferType.Spannable);

            var spanVersion = new SpannableString(versionText);
            // Starts at 3, the length of "V: ". Each prefix is a fixed literal, so these offsets
            // must change if a prefix is edited.
            spanVersion.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 
                3, 
                spanVersion.Length(), 
                SpanTypes.ExclusiveExclusive);
            _fieldVersion.SetText(spanVersion, TextView.BufferType.Spannable);

            // Status
            _iconStatus.SetImageResource(GetStatusIcon(online));

            // Buttons
            _deleteBtn.Enabled = _testBtn.Enabled = isSet;
        }

        /// <summary>
        /// Maps the online flag to the positive icon and anything else to the negative one.
        /// </summary>
        private static int GetStatusIcon(bool value) => value ? Resource.Drawable.icon_status_pos : Resource.Drawable.icon_status_neg;
    }
}
