#pragma warning disable 1591

namespace CoreLibrary
{
    /// <summary>
    /// Resource ids of the library; the values are in Resources/values/corelibrary_*.xml. Strings keep the app's ids.
    /// </summary>
    public partial class Resource
    {
        public partial class Array
        {
            public const int app_language_keys = 2130903040;
        }

        public partial class Attribute
        {
            public const int @checked = 2130968576;
            public const int decimals = 2130968577;
            public const int disableSwipe = 2130968578;
            public const int fontPath = 2130968579;
            public const int maxStates = 2130968580;
            public const int maxValue = 2130968581;
            public const int minValue = 2130968582;
            public const int state = 2130968583;
            public const int state_five = 2130968584;
            public const int state_four = 2130968585;
            public const int state_one = 2130968586;
            public const int state_three = 2130968587;
            public const int state_two = 2130968588;
        }

        public partial class String
        {
            public const int Error_Bluetooth_NotAvailable = 2131755067;
            public const int Permission_Location_RequestReason = 2131755144;
            public const int Permission_Storage_RequestReason = 2131755145;
        }

        public partial class Styleable
        {
            public static int[] EditNumber = { Attribute.decimals, Attribute.maxValue, Attribute.minValue };
            public const int EditNumber_decimals = 0;
            public const int EditNumber_maxValue = 1;
            public const int EditNumber_minValue = 2;

            public static int[] MultiStateButton = { Attribute.maxStates };
            public const int MultiStateButton_maxStates = 0;

            public static int[] StateButton = { Attribute.@checked, Attribute.state };
            public const int StateButton_checked = 0;
            public const int StateButton_state = 1;

            public static int[] ViewPager = { Attribute.disableSwipe };
            public const int ViewPager_disableSwipe = 0;
        }
    }
}
