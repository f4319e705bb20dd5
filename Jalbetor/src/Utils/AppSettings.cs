/*
 * Persists app options through the inherited Settings store, with one key constant per option and
 * a default returned when nothing is stored. Config objects are kept as serialized strings, enums
 * as their int values, and flags and limits as plain values; every getter reads the store again,
 * so nothing is cached here. The graphics limit and size options default to 0, which other code
 * reads as "not yet known". A few static helpers cover the storage permission request, the
 * installed version name and the location-service state.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Newtonsoft.Json.Linq;
using System;

using CoreLibrary;
using CoreLibrary.Utils;

using Jalbetor.Classes;

namespace Jalbetor.Utils
{
	public class AppSettings : CoreLibrary.AppSettings
	{
		protected const string PREF_SOUND = "pref_sound";

		protected const string SET_RECONSTRUCTION_CONFIG = "set_reconstruction_config";
		protected const string SET_CONNECTION_CONFIG = "set_connection_config";

		protected const string SET_MODE = "set_mode";
		protected const string SET_LAYOUT = "set_layout";

		protected const string SET_DEVICE_LED = "set_device_led";
		protected const string SET_DEVICE_SOUND = "set_device_sound";
		protected const string SET_DEVICE_AMPLIFICATION = "set_device_amplification";

		protected const string SET_SAVE_REC_DATA = "set_save_reconstructed_data";

		protected const string SET_VECTOR_LENGTH = "set_vector_length";

		protected const string SET_MAX_TEXTURE_2D_SIZE = "set_max_texture_2d_size";
		protected const string SET_MAX_TEXTURE_3D_SIZE = "set_max_texture_3d_size";
		protected const string SET_MAX_SSBO_SIZE = "set_max_ssbo_size";
		protected const string SET_RECONSTRUCTED_WIDTH = "set_reconstructed_width";
		protected const string SET_RECONSTRUCTED_HEIGHT = "set_reconstructed_height";
		protected const string SET_MAX_WIDTH = "set_max_width";
		protected const string SET_MAX_HEIGHT = "set_max_height";

		protected const string SET_LICENSE_KEY = "set_license_key";
		protected const string SET_LICENSE_TYPE = "set_license_type";
		protected const string SET_LICENSE_DATE = "set_license_date";

		protected const string SET_DEVICE_SCAN_PREFIX = "set_device_scan_prefix";

		/// <summary>
		/// Unlike the other options this flag is held only in memory and is not written to
		/// Settings.
		/// </summary>
		public static bool HasAtLeast8Gb { get; set; }

		public static BscanConfig ReconstructionConfig
		{
			get
			{
				// When nothing is stored, a default BscanConfig is serialized and then parsed
				// back, so the first read still yields a usable config. A changed config is stored
				// only when it is assigned back through the setter.
				return BscanConfig.Deserialize(Settings.GetString(SET_RECONSTRUCTION_CONFIG, BscanConfig.Serialize(new BscanConfig())));
			}

			set
			{
				Settings.SetString(SET_RECONSTRUCTION_CONFIG, BscanConfig.Serialize(value));
			}
		}

		public static ConnectionConfig ConnectionConfig
		{
			get
			{
				// Same round trip as ReconstructionConfig: when nothing is stored, a default
				// ConnectionConfig is returned.
				return ConnectionConfig.Deserialize(Settings.GetString(SET_CONNECTION_CONFIG, ConnectionConfig.Serialize(new ConnectionConfig())));
			}

			set
			{
				Settings.SetString(SET_CONNECTION_CONFIG, ConnectionConfig.Serialize(value));
			}
		}

		public static bool Sound
		{
			get
			{
				return Settings.GetBoolean(PREF_SOUND, false);
			}

			set
			{
				Settings.SetBoolean(PREF_SOUND, value);
			}
		}

		public static ModeOption Mode
		{
			get
			{
				// The stored int is cast back without a range check, so an int that matches no
				// member comes back as an unnamed ModeOption value.
				return (ModeOption)Settings.GetInteger(SET_MODE, (int)ModeOption.Bscan);
			}

			set
			{
				Settings.SetInteger(SET_MODE, (int)value);
			}
		}

		public static ConfigLayout Layout
		{
			get
			{
				return (ConfigLayout)Settings.GetInteger(SET_LAYOUT, (int)ConfigLayout.RightHanded);
			}

			set
			{
				Settings.SetInteger(SET_LAYOUT, (int)value);
			}
		}

		public static bool DeviceLED
		{
			get
			{
				return Settings.GetBoolean(SET_DEVICE_LED, false);
			}

			set
			{
				Settings.SetBoolean(SET_DEVICE_LED, value);
			}
		}

		public static bool DeviceSound
		{
			get
			{
				return Settings.GetBoolean(SET_DEVICE_SOUND, true);
			}

			set
			{
				Settings.SetBoolean(SET_DEVICE_SOUND, value);
			}
		}

		public static bool DeviceAmplification
		{
			get
			{
				return Settings.GetBoolean(SET_DEVICE_AMPLIFICATION, false);
			}

			set
			{
				Settings.SetBoolean(SET_DEVICE_AMPLIFICATION, value);
			}
		}

		public static bool SaveReconstructedData
		{
			get
			{
				return Settings.GetBoolean(SET_SAVE_REC_DATA, true);
			}

			set
			{
				Settings.SetBoolean(SET_SAVE_REC_DATA, value);
			}
		}

		public static int MaxTexture2DSize
		{
			get
			{
				// 0 means not yet queried; GuiHelper.CheckOglLimits requires all three GL limits
				// to be positive.
				return Settings.GetInteger(SET_MAX_TEXTURE_2D_SIZE, 0);
			}

			set
			{
				Settings.SetInteger(SET_MAX_TEXTURE_2D_SIZE, value);
			}
		}

		public static int MaxTexture3DSize
		{
			get
			{
				return Settings.GetInteger(SET_MAX_TEXTURE_3D_SIZE, 0);
			}

			set
			{
				Settings.SetInteger(SET_MAX_TEXTURE_3D_SIZE, value);
			}
		}

		public static int MaxSSBOSize
		{
			get
			{
				return Settings.GetInteger(SET_MAX_SSBO_SIZE, 0);
			}

			set
			{
				Settings.SetInteger(SET_MAX_SSBO_SIZE, value);
			}
		}

		public static int VectorLengthLimit
		{
			get
			{
				// Default limit of 4096 when none has been stored.
				return Settings.GetInteger(SET_VECTOR_LENGTH, 4096);
			}

			set
			{
				Settings.SetInteger(SET_VECTOR_LENGTH, value);
			}
		}

		public static int ReconstructedWidth
		{
			get
			{
				return Settings.GetInteger(SET_RECONSTRUCTED_WIDTH, 0);
			}

			set
			{
				Settings.SetInteger(SET_RECONSTRUCTED_WIDTH, value);
			}
		}

		public static int ReconstructedHeight
		{
			get
			{
				return Settings.GetInteger(SET_RECONSTRUCTED_HEIGHT, 0);
			}

			set
			{
				Settings.SetInteger(SET_RECONSTRUCTED_HEIGHT, value);
			}
		}

		public static int MaxWidth
		{
			get
			{
				return Settings.GetInteger(SET_MAX_WIDTH, 0);
			}

			set
			{
				Settings.SetInteger(SET_MAX_WIDTH, value);
			}
		}

		public static int MaxHeight
		{
			get
			{
				return Settings.GetInteger(SET_MAX_HEIGHT, 0);
			}

			set
			{
				Settings.SetInteger(SET_MAX_HEIGHT, value);
			}
		}

		public static string LicenseDate
		{
			get
			{
				// Stored as free text; License.UnsetValidLicense writes the current date in the
				// short "d" format.
				return Settings.GetString(SET_LICENSE_DATE, "");
			}

			set
			{
				Settings.SetString(SET_LICENSE_DATE, value);
			}
		}

		public static LicenseType LicenseType
		{
			get
			{
				return (LicenseType)Settings.GetInteger(SET_LICENSE_TYPE, (int)LicenseType.None);
			}

			set
			{
				Settings.SetInteger(SET_LICENSE_TYPE, (int)value);
			}
		}

		public static string LicenseKey
		{
			get
			{
				return Settings.GetString(SET_LICENSE_KEY, "");
			}

			set
			{
				Settings.SetString(SET_LICENSE_KEY, value);
			}
		}

		/// <summary>
		/// Start of the addresses that the device scan probes, up to the last number.
		/// </summary>
		public static string DeviceScanPrefix
		{
			get
			{
				// The default is used until a prefix is stored; callers append the final number to
				// it.
				return Settings.GetString(SET_DEVICE_SCAN_PREFIX, "192.168.43.");
			}

			set
			{
				Settings.SetString(SET_DEVICE_SCAN_PREFIX, value);
			}
		}

		public static bool CheckAllPermissions(Activity context)
		{
			// Only write access to external storage is requested.
			string[] permissions = new string[1] { Android.Manifest.Permission.WriteExternalStorage };

			// Passes the app's help text to the request helper; the result is whatever that helper
			// reports.
			return Permissions.CheckAndRequestMultiplePermissions(context, permissions, PermissionRequest.All, context.GetText(Resource.String.utils_help_external_app));
		}

		public static string GetCurrentVersion(Context context)
		{
			// Returned as is when the package lookup fails, after the error is logged.
			string version = "0.0.0";

			try
			{
				version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			}
			catch (PackageManager.NameNotFoundException e) { CoreLibrary.Utils.Log.Error(e.Message); }

			return version;
		}

		public static bool IsLocationEnabled(Context context)
		{
			Android.Locations.LocationManager manager = (Android.Locations.LocationManager)context.GetSystemService(Context.LocationService);

			return manager.IsLocationEnabled;
		}
	}
}
