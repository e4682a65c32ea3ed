// Stands in for Android.Resource of Mono.Android: the framework resource ids the app and the host's built-in layouts and dialogs use.
namespace Android
{
    public sealed partial class Resource
    {
        /// <summary>
        /// Every framework entry as (aapt type, name, id), for the resource table.
        /// </summary>
        internal static readonly (string Type, string Name, int Id)[] Entries =
        {
            ("layout", "simple_spinner_item", Layout.SimpleSpinnerItem),
            ("layout", "simple_spinner_dropdown_item", Layout.SimpleSpinnerDropDownItem),
            ("style", "Theme_DeviceDefault_Dialog_NoActionBar", Style.ThemeDeviceDefaultDialogNoActionBar),
            ("id", "text1", Id.Text1),
            ("id", "content", Id.Content),
            ("id", "message", Id.Message),
            ("id", "custom", Id.Custom),
            ("id", "button1", Id.Button1),
            ("id", "button2", Id.Button2),
            ("id", "button3", Id.Button3),
            ("id", "alertTitle", Id.AlertTitle),
            ("id", "buttonPanel", Id.ButtonPanel),
            ("id", "select_dialog_listview", Id.SelectDialogListview)
        };

        public sealed partial class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }

        public sealed partial class Style
        {
            public const int ThemeDeviceDefaultDialogNoActionBar = 0x010301e1;
        }

        public sealed partial class Id
        {
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Message = 0x0102000b;
            public const int Custom = 0x0102002b;
            /// <summary>
            /// Internal here: the public android.R.id has no alertTitle, buttonPanel or
            /// select_dialog_listview, so app code cannot name these ids.
            /// </summary>
            internal const int AlertTitle = 0x01020270;
            internal const int ButtonPanel = 0x01020271;
            internal const int SelectDialogListview = 0x01020272;
        }
    }

    public sealed partial class Manifest
    {
        public sealed partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
