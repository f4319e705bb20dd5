/*
 * Checks and requests Android runtime permissions for an Activity or Context. Below API 23 every
 * check returns true, because permissions are granted at install. The request methods return true
 * only when everything is already granted. False means either that a request was started, whose
 * answer arrives later in the Activity's permission result callback under the given
 * PermissionRequest code, or that a Snackbar explanation is waiting for the user to press OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;


namespace CoreLibrary.Utils
{
    public static class Permissions
    {
        // request https://stackoverflow.com/a/40116560
        public static bool CheckAndRequestStoragePermission(Activity context)
        {
            return CheckAndRequestPermission(context, Manifest.Permission.WriteExternalStorage, PermissionRequest.Storage, context.GetText(Resource.String.Permission_Storage_RequestReason));
        }

        public static bool CheckStoragePermission(Context context)
        {
            return CheckPermission(context, Manifest.Permission.WriteExternalStorage);
        }

        public static bool CheckAndRequestAccessLocationPermission(Activity context)
        {
            // Coarse location is requested under the BluetoothDevice request code, so the result
            // arrives with that code.
            return CheckAndRequestPermission(context, Manifest.Permission.AccessCoarseLocation, PermissionRequest.BluetoothDevice, context.GetText(Resource.String.Permission_Location_RequestReason));
        }

        public static bool CheckAccessLocationPermission(Context context)
        {
            return CheckPermission(context, Manifest.Permission.AccessCoarseLocation);
        }

        public static bool CheckPermission(Context context, string permission)
        {
            if (!BuildHelper.IsAtLeastAPI23()) // Not required if version is lower than Android 6.0, no need for ask for permission
            {
                return true;
            }

            if (context == null)
            {
                // A null context counts as not granted.
                return false;
            }

            return ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
        }

        public static bool CheckAndRequestPermission(Activity context, string permission, PermissionRequest code, string explanation = "")
        {
            if (!BuildHelper.IsAtLeastAPI23()) // Not required if version is lower than Android 6.0, no need for ask for permission
            {
                return true;
            }

            if (context == null)
            {
                return false;
            }

            var arrayPermissions = new[] {permission};
            var hasPermission = ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
            if (!hasPermission)
            {
                // True after an earlier denial that did not block further requests; the
                // explanation is then shown before asking again.
                if (ActivityCompat.ShouldShowRequestPermissionRationale(context, permission))
                {
                    if (!string.IsNullOrEmpty(explanation))
                    {
                        // The Snackbar stays until dismissed, and only its OK action starts the
                        // request.
                        Snackbar.Make(context.Window.DecorView.RootView, explanation, Snackbar.LengthIndefinite)
                            .SetAction("OK", v => { ActivityCompat.RequestPermissions(context, arrayPermissions, (int) code); })
                            .Show();
                    }

                    // When a rationale is needed and no explanation is given, nothing is requested
                    // and false is returned.
                    return false;
                }

                // This is either a first request or one the user has blocked; in the blocked case
                // Android answers denied without showing a dialog.
                ActivityCompat.RequestPermissions(context, arrayPermissions, (int) code);
                return false;
            }

            return true;
        }

        public static bool CheckAndRequestMultiplePermissions(Activity context, string[] permissions, PermissionRequest code, string explanation = "")
        {
            if (!BuildHelper.IsAtLeastAPI23()) // Not required if version is lower than Android 6.0, no need for ask for permission
            {
                return true;
            }

            // An empty list returns false rather than true.
            if (context == null || permissions.Length == 0)
            {
                return false;
            }

            // Only denied permissions are requested, e.g. asking for storage and location with
            // storage already granted requests location alone.
            var permissionsNeeded = new List<string>();
            foreach (var permission in permissions)
            {
                var hasPermission = ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
                if (!hasPermission)
                {
                    permissionsNeeded.Add(permission);
                }
            }

            if (permissionsNeeded.Count <= 0) // everything is granted, no need to ask for anything
            {
                return true;
            }

            // One permission needing a rationale is enough to show the explanation for all missing
            // ones.
            var showRationale = false;
            foreach (var permission in permissionsNeeded)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(context, permission))
                {
                    showRationale = true;
                    break;
                }
            }

            if (showRationale && !string.IsNullOrEmpty(explanation))
            {
                Snackbar.Make(context.Window.DecorView.RootView, explanation, Snackbar.LengthIndefinite)
                    .SetAction("OK", v => { ActivityCompat.RequestPermissions(context, permissionsNeeded.ToArray(), (int) code); })
                    .Show();
                return false;
            }

            // Unlike the single-permission method, a needed rationale with an empty explanation
            // still leads straight to a request.
            ActivityCompat.RequestPermissions(context, permissionsNeeded.ToArray(), (int) code);
            return false;
        }

        // request https://stackoverflow.com/a/41649635
        public static bool CanWriteSettings(Context context)
        {
            // Reports whether the app may change system settings, a grant kept apart from the
            // runtime permissions above.
            return Android.Provider.Settings.System.CanWrite(context);
        }
    }
}
