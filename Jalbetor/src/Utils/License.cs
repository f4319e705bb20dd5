/*
 * Talks to the license server over HttpURLConnection: reachability, the latest app version and key
 * checks, plus version comparison and error text. Every request goes through GetConnection for its
 * timeouts, and a failed request becomes a false, a null or an error code instead of an exception.
 * CheckKey turns the JSON body and the Key-Type header into a CheckResponse. When the request
 * fails it probes a public site to tell no internet apart from the server being down.
 */
using Java.Net;
using Java.IO;
using Android.Content;
using Android.Support.V4.Content;
using Newtonsoft.Json.Linq;
using System;

namespace Jalbetor.Utils
{
	public class License
	{
		public const string URL = "http://license.example";
		public const string SUPPORTED_FIRMWARE_VERSION = "2.43.0";

		public struct CheckResponse
		{
			public bool IsOk;
			public LicenseType Type;
			public DateTime ExpiredAt;
			public ErrorCode Error;
		}

		public enum ErrorCode
		{
			None = 0,
			NoInternet = 10,
			ServerUnavailable = 11,
			Empty = 30,
			NotFound = 31,
			UnknownType = 32,
			Expired = 33
		}

		public static bool IsAvailable(string url)
		{
			try
			{
				HttpURLConnection httpConnection = GetConnection(new URL(url));

				// Reading ResponseCode sends the request; any exception, including a timeout,
				// yields false.
				if (httpConnection.ResponseCode == HttpStatus.Ok) { return true; }
			}
			catch { }

			return false;
		}

		public static bool IsAvailable()
		{
			return IsAvailable(URL);
		}

		public static string CheckVersion()
		{
			URL url = new URL(URL + "/version");

			try
			{
				HttpURLConnection httpConnection = GetConnection(url);

				if (httpConnection.ResponseCode == HttpStatus.Ok)
				{
					using (BufferedReader bufferedReader = new BufferedReader(new InputStreamReader(httpConnection.InputStream)))
					{
						Java.Lang.StringBuilder stringBuilder = new Java.Lang.StringBuilder();
						string line;

						// Lines are joined with no separator, so a multi-line body comes back as
						// one line.
						while ((line = bufferedReader.ReadLine()) != null)
						{
							stringBuilder.Append(line);
						}

						bufferedReader.Close();

						return stringBuilder.ToString();
					}
				}
			}
			catch { }

			// Null means either a non-200 reply or a failed request.
			return null;
		}

		public static CheckResponse CheckKey(string token)
		{
			URL url = new URL(URL + "/key/check");

			// Defaults returned unchanged for a non-200 reply or a status other than "success" or
			// "error".
			CheckResponse response = new CheckResponse()
			{
				IsOk = false,
				Error = ErrorCode.None,
				Type = LicenseType.None,
				ExpiredAt = new DateTime()
			};

			try
			{
				HttpURLConnection httpConnection = GetConnection(url);
				httpConnection.RequestMethod = "POST";
				httpConnection.SetRequestProperty("License-Token", token);

				if (httpConnection.ResponseCode == HttpStatus.Ok)
				{
					using (BufferedReader bufferedReader = new BufferedReader(new InputStreamReader(httpConnection.InputStream)))
					{
						Java.Lang.StringBuilder stringBuilder = new Java.Lang.StringBuilder();
						string line;

						while ((line = bufferedReader.ReadLine()) != null)
						{
							stringBuilder.Append(line);
						}

						bufferedReader.Close();

						JObject obj = JObject.Parse(stringBuilder.ToString());
						string status = (string)obj["status"];

						switch (status)
						{
							case "success":
								response.IsOk = true;
								// The license type comes from a response header, not the JSON
								// body; a missing header gives None.
								response.Type = (LicenseType)httpConnection.GetHeaderFieldInt("Key-Type", (int)LicenseType.None);

								// Only SW2 keys carry an expiry; for other types ExpiredAt stays
								// at its default value.
								if(response.Type == LicenseType.SW2)
								{
									int timestamp = (int)obj["expiredAt"];
									// expiredAt is read as Unix seconds and converted to device
									// local time.
									response.ExpiredAt = DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
								}
								break;
							case "error":
								// The server code is cast straight to ErrorCode, so a number that
								// matches no member becomes an unnamed value.
								ErrorCode code = (ErrorCode)((int)obj["code"]);
								response.Error = code;
								break;
						}
					}
				}
			}
			catch
			{
				bool inet = IsAvailable("https://google.com");

				response.Error = inet ? ErrorCode.ServerUnavailable : ErrorCode.NoInternet;
			}

			return response;
		}

		public static string FormatUpdateUrl(string version)
		{
			return URL + "/file/download?f=" + FileHelper.FormatApplicationFileName(version) + "&p=apps";
		}

		public static bool CompareVersion(string newVersion, string oldVersion)
		{
			// Only strict three-part numeric versions are compared; a part that is not a number
			// makes int.Parse throw.
			string[] newArray = newVersion.Split(".", StringSplitOptions.None);
			string[] oldArray = oldVersion.Split(".", StringSplitOptions.None);

			if (newArray.Length != 3 || oldArray.Length != 3)
			{
				return false;
			}

			// Parts are compared as numbers, so "2.10.0" is newer than "2.9.5", which a string
			// comparison gets wrong.
			if (int.Parse(newArray[0]) > int.Parse(oldArray[0])) { return true; }
			else if (int.Parse(newArray[0]) < int.Parse(oldArray[0])) { return false; }

			if (int.Parse(newArray[1]) > int.Parse(oldArray[1])) { return true; }
			else if (int.Parse(newArray[1]) < int.Parse(oldArray[1])) { return false; }

			// Equal versions return false, so true means strictly newer.
			return int.Parse(newArray[2]) > int.Parse(oldArray[2]);
		}

		public static void UnsetValidLicense()
		{
			AppSettings.LicenseType = LicenseType.None;
			// Records when the license was dropped, in the current culture's short date format.
			AppSettings.LicenseDate = DateTime.Now.ToString("d");
		}

		public static string GetErrorMessage(Context context, ErrorCode code)
		{
			switch (code)
			{
				case ErrorCode.NoInternet:
					return context.GetText(Resource.String.error_license_inetoff);
				case ErrorCode.ServerUnavailable:
					return context.GetText(Resource.String.error_license_notavailable);
				case ErrorCode.NotFound:
					return context.GetText(Resource.String.error_license_notfound);
				case ErrorCode.Expired:
					return context.GetText(Resource.String.error_license_soldout);
			}

			// None, Empty and UnknownType have no message and return an empty string.
			return "";
		}

		private static HttpURLConnection GetConnection(URL url)
		{
			URLConnection connection = url.OpenConnection();
			// Times out after 3 s to connect and 5 s to read, so a dead server fails fast.
			connection.ReadTimeout = 5000;
			connection.ConnectTimeout = 3000;

			return (HttpURLConnection)connection;
		}
	}
}
