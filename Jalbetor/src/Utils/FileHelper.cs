/*
 * Builds every path under one app folder on external storage, with one subfolder each for ascans,
 * maps, bscans, cracks and updates, and makes sure a folder exists before it is listed. All paths
 * are static fields computed once, when the class is first used. Saved maps, bscans and cracks are
 * treated as folders, so listing returns subdirectories. Also provides name checks, timestamp
 * names, the update package file name and PNG saving of bitmaps.
 */
using Android.Graphics;
using Android.OS;
using Java.IO;
using System;
using System.IO;
using System.Text.RegularExpressions;
using Path = System.IO.Path;

namespace Jalbetor.Utils
{
	public class FileHelper
	{
		/// <summary>
		/// Read once from external storage; the absolute paths below are built from it in
		/// declaration order, so it must stay declared first.
		/// </summary>
		public static string DirectoryPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "A1040 JALBETOR 3D");

		public static string AscansRelativePath = "ascans";
		public static string MapsRelativePath = "maps";
		public static string BscansRelativePath = "bscans";
		public static string CracksRelativePath = "cracks";
		public static string UpdatesRelativePath = "updates";

		public static string AscansAbsolutePath = Path.Combine(DirectoryPath, AscansRelativePath);
		public static string MapsAbsolutePath = Path.Combine(DirectoryPath, MapsRelativePath);
		public static string BscansAbsolutePath = Path.Combine(DirectoryPath, BscansRelativePath);
		public static string CracksAbsolutePath = Path.Combine(DirectoryPath, CracksRelativePath);
		public static string UpdatesAbsolutePath = Path.Combine(DirectoryPath, UpdatesRelativePath);

		public static string GetMapPath(string name)
		{
			return Path.Combine(MapsAbsolutePath, name);
		}

		public static string GetBscanPath(string name)
		{
			return Path.Combine(BscansAbsolutePath, name);
		}

		public static string GetCrackPath(string name)
		{
			return Path.Combine(CracksAbsolutePath, name);
		}

		public static string GetUpdatePath(string version)
		{
			return Path.Combine(UpdatesAbsolutePath, FormatApplicationFileName(version));
		}

		public static string FormatApplicationFileName(string version)
		{
			// Package name, a dash, the version, then ".apk"; License.FormatUpdateUrl uses the
			// same name for downloads.
			return Android.App.Application.Context.PackageName + "-" + version + ".apk";
		}

		public static bool IsValidName(string name)
		{
			// Every invalid path character is escaped into one regex character class, so any
			// single such character fails the name.
			if (new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]").IsMatch(name))
			{
				return false;
			}

			return true;
		}

		public static string GenerateName()
		{
			// Local time with second resolution, so two calls within the same second give the same
			// name.
			return DateTime.Now.ToString("yyyyMMddTHHmmss");
		}

		public static void CreateAscanFolder()
		{
			if (!Directory.Exists(AscansAbsolutePath)) { Directory.CreateDirectory(AscansAbsolutePath); }
		}

		public static void CreateMapFolder()
		{
			if (!Directory.Exists(MapsAbsolutePath)) { Directory.CreateDirectory(MapsAbsolutePath); }
		}

		public static void CreateBscanFolder()
		{
			if (!Directory.Exists(BscansAbsolutePath)) { Directory.CreateDirectory(BscansAbsolutePath); }
		}

		public static void CreateCrackFolder()
		{
			if (!Directory.Exists(CracksAbsolutePath)) { Directory.CreateDirectory(CracksAbsolutePath); }
		}

		public static void CreateUpdateFolder()
		{
			if (!Directory.Exists(UpdatesAbsolutePath)) { Directory.CreateDirectory(UpdatesAbsolutePath); }
		}

		public static DirectoryInfo[] ListMaps()
		{
			// Creating the folder first means a fresh install returns an empty array instead of
			// throwing DirectoryNotFoundException.
			CreateMapFolder();

			// Only the immediate subfolders are returned; files in the folder are ignored.
			return new DirectoryInfo(MapsAbsolutePath).GetDirectories("*", SearchOption.TopDirectoryOnly);
		}

		public static DirectoryInfo[] ListBscans()
		{
			CreateBscanFolder();

			return new DirectoryInfo(BscansAbsolutePath).GetDirectories("*", SearchOption.TopDirectoryOnly);
		}

		public static DirectoryInfo[] ListCracks()
		{
			CreateCrackFolder();

			return new DirectoryInfo(CracksAbsolutePath).GetDirectories("*", SearchOption.TopDirectoryOnly);
		}

		public static bool SaveBitmap(Bitmap bitmap, string filePath)
		{
			try
			{
				string parentFolder = Path.GetDirectoryName(filePath);

				// Missing parent folders are created so callers can pass a path into a new
				// subfolder.
				if (parentFolder != null && !Directory.Exists(parentFolder)) { Directory.CreateDirectory(parentFolder); }

				// FileMode.Create overwrites an existing file at that path.
				var stream = new FileStream(filePath, FileMode.Create);

				// PNG is lossless, so the quality value 100 has no effect on the output.
				bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

				stream.Flush();
				stream.Close();

				return true;
			}
			catch (Exception e) { CoreLibrary.Utils.Log.Error(e.Message); }

			return false;
		}
	}
}
