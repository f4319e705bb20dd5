/*
 * Static helpers for the UI: file-open intents, GL limit probing, shader loading, screenshots,
 * haptic and click feedback, battery icons and the slice seekbar. The vibrator, audio manager and
 * sound pool are created lazily by Init and shared by every caller; Vibrate and ClickSound call
 * Init themselves, so callers need no set-up order. Destroy releases only the sound pool, and the
 * next Init builds and loads it again. GL limits are queried once and then cached in AppSettings.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Java.IO;
using OpenTK.Graphics.ES31;
using System;
using System.IO;
using Jalbetor.Classes;
using Jalbetor.Ogl.Compute;

namespace Jalbetor.Utils
{
	public static class GuiHelper
	{
		private static Vibrator _vibrator;

		private static AudioManager _audioManager;
		private static SoundPool _soundPool;
		private static int _sound;

		public static Intent PrepareIntentForExternalOpen(Context context, string filePath)
		{
			Intent intent = new Intent(Intent.ActionView);
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
			// The authority is the package name plus ".provider", so a FileProvider with that
			// authority must be declared for the app.
			Android.Net.Uri intentUri = FileProvider.GetUriForFile(context, Android.App.Application.Context.PackageName + ".provider", new Java.IO.File(filePath));
			intent.SetData(intentUri);
			// Lets the receiving app read the content URI without storage permission of its own.
			intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			return intent;
		}

		public static bool CheckOglLimits()
		{
			return AppSettings.MaxTexture2DSize > 0 && AppSettings.MaxTexture3DSize > 0 && AppSettings.MaxSSBOSize > 0;
		}

		public static void InitOglLimits()
		{
			// Once all three limits are stored as positive values, GL is not queried again, even
			// on a later run.
			if (CheckOglLimits())
			{
				return;
			}

			int texture2D;
			// GL.GetInteger reads from the current GL context, so this must run on a thread where
			// one is current.
			GL.GetInteger(GetPName.MaxTextureSize, out texture2D);
			// Values are stored before the check below, so a zero saved here keeps CheckOglLimits
			// false and the next call queries again.
			AppSettings.MaxTexture2DSize = texture2D;

			int texture3D;
			GL.GetInteger(GetPName.Max3DTextureSize, out texture3D);
			AppSettings.MaxTexture3DSize = texture3D;

			int ssbo;
			GL.GetInteger(GetPName.MaxShaderStorageBlockSize, out ssbo);
			AppSettings.MaxSSBOSize = ssbo;

			if (texture2D <= 0 || texture3D <= 0 || ssbo <= 0)
			{
				throw new Exception("OpenGL Error: Bad limit values");
			}
		}

		public static string ShaderSource(AssetManager manager, string filename)
		{
			// Assets are read from the "shaders" folder, so filename is relative to it.
			using (StreamReader reader = new StreamReader(manager.Open("shaders/" + filename)))
			{
				return reader.ReadToEnd();
			}
		}

		public static Bitmap MakeScreenshot(View view)
		{
			// Uses the view's current size; a view not yet laid out has width or height 0, which
			// CreateBitmap rejects.
			Bitmap bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas(bitmap);
			view.Draw(canvas);

			return bitmap;
		}

		public static void Vibrate(Context context)
		{
			Init(context);

			// Any vibration still running is cancelled so rapid taps do not stack.
			_vibrator.Cancel();

			// VibrationEffect exists only from API 26; older devices use the plain duration
			// overload with the same 10 ms.
			if (CoreLibrary.Utils.BuildHelper.IsAtLeastAPI26())
			{
				_vibrator.Vibrate(VibrationEffect.CreateOneShot(10, VibrationEffect.DefaultAmplitude));
			}
			else
			{
				_vibrator.Vibrate(10);
			}
		}
		
		public static void ClickSound(Context context)
		{
			Init(context);

			float actual = _audioManager.GetStreamVolume(Android.Media.Stream.Music);
			float max = _audioManager.GetStreamMaxVolume(Android.Media.Stream.Music);
			// The click follows the music stream level: at 5 of 15 both channels play at about
			// 0.33.
			float volume = actual / max;
			_soundPool.Play(_sound, volume, volume, 1, 0, 1F);
		}
		
		public static int GetBatteryIcon(int level)
		{
			// A negative level means unknown.
			if (level < 0) { return Resource.Drawable.battery_unknown_bolt; }

			// Bands are 12 wide: 13 gives battery_10, 50 gives battery_50, and anything 98 or
			// above gives battery_90.
			if (level <= 2) { return Resource.Drawable.battery_alert; }
			else if (level < 14)  { return Resource.Drawable.battery_10; }
			else if (level < 26) { return Resource.Drawable.battery_20; }
			else if (level < 38) { return Resource.Drawable.battery_30; }
			else if (level < 50) { return Resource.Drawable.battery_40; }
			else if (level < 62) { return Resource.Drawable.battery_50; }
			else if (level < 74) { return Resource.Drawable.battery_60; }
			else if (level < 86) { return Resource.Drawable.battery_70; }
			else if (level < 98) { return Resource.Drawable.battery_80; }
			else { return Resource.Drawable.battery_90; }
		}

		public static void EnsureSeekbar(XamarinControls.RangeSeekbar seekbar, ConfigProjectionView projection)
		{
			BscanConfig config = MainApplication.CurrentConfig;
			int maxSliceIndex = ConfigManager.GetMaxSliceIndex();

			// With no slice above index 0 there is nothing to choose, so the seekbar is hidden.
			if (maxSliceIndex > 0)
			{
				seekbar.Visibility = ViewStates.Visible;
				// Slice render mode picks one slice, so one thumb; other modes pick a start and
				// end range.
				seekbar.SingleThumb = config.RenderMode == ConfigRenderMode2D.Slice;
				seekbar.SetRange(0, maxSliceIndex);
				seekbar.SetValues(config.SliceStartIndex, config.SliceEndIndex);
				seekbar.Invalidate();
			}
			else
			{
				seekbar.Visibility = ViewStates.Gone;
			}
		}

		public static void Init(Context context)
		{
			if (_vibrator == null)
			{
				_vibrator = context.GetSystemService(Context.VibratorService) as Vibrator;
			}

			// The audio manager is created together with the sound pool, so ClickSound can rely on
			// both being set once this block has run.
			if (_soundPool == null)
			{
				_audioManager = context.GetSystemService(Context.AudioService) as AudioManager;

				AudioAttributes attributes = new AudioAttributes.Builder()
					.SetUsage(AudioUsageKind.AssistanceSonification)
					.SetContentType(AudioContentType.Sonification)
					.Build();

				_soundPool = new SoundPool.Builder()
					.SetMaxStreams(1)
					.SetAudioAttributes(attributes)
					.Build();

				_sound = _soundPool.Load(context, Resource.Raw.click, 1);
			}
		}

		public static void Destroy()
		{
			if (_soundPool != null)
			{
				_soundPool.Release();
				_soundPool = null;
			}
		}
	}
}
