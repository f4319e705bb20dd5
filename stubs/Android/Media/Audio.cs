// Stand-in for Android.Media's AudioManager, AudioAttributes, SoundPool and their enums: sound does nothing here.
using Android.Content;

namespace Android.Media
{
    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5
    }

    public enum AudioUsageKind
    {
        Media = 1,
        AssistanceSonification = 13,
        Game = 14
    }

    public enum AudioContentType
    {
        Speech = 1,
        Music = 2,
        Movie = 3,
        Sonification = 4
    }

    /// <summary>Volumes; every stream is at its full volume.</summary>
    public partial class AudioManager : Java.Lang.Object
    {
        private const int MaxVolume = 15;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => Android.App.AppHost.SystemServices[Context.AudioService] = c => new AudioManager();

        /// <summary>
        /// Gives a fixed 15 for every stream, where Android reports each stream's current volume
        /// and its own maximum.
        /// </summary>
        public int GetStreamVolume(Stream streamType) => MaxVolume;

        public int GetStreamMaxVolume(Stream streamType) => MaxVolume;
    }

    /// <summary>What a sound is for.</summary>
    public sealed partial class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes(AudioUsageKind usage, AudioContentType contentType)
        {
            Usage = usage;
            ContentType = contentType;
        }

        public AudioUsageKind Usage { get; }

        public AudioContentType ContentType { get; }

        public partial class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Unset usage and content type default to Media and Music here; Android's builder
            /// leaves both unknown.
            /// </summary>
            private AudioUsageKind _usage = AudioUsageKind.Media;
            private AudioContentType _contentType = AudioContentType.Music;

            public Builder SetUsage(AudioUsageKind usage)
            {
                _usage = usage;
                return this;
            }

            public Builder SetContentType(AudioContentType contentType)
            {
                _contentType = contentType;
                return this;
            }

            public AudioAttributes Build() => new AudioAttributes(_usage, _contentType);
        }
    }

    /// <summary>Short sounds by id; loading gives ids, playing is silent.</summary>
    public partial class SoundPool : Java.Lang.Object
    {
        private int _lastSound, _lastStream;

        private SoundPool()
        {
        }

        /// <summary>The sound's id (the raw resource is not read).</summary>
        public int Load(Context context, int resId, int priority) => ++_lastSound;

        /// <summary>A stream id for the sound, 0 when it is unknown.</summary>
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate) =>
            soundID > 0 && soundID <= _lastSound ? ++_lastStream : 0;

        public void Release() => _lastSound = 0;

        public partial class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The count is ignored and never checked, while Android throws
            /// IllegalArgumentException below one.
            /// </summary>
            public Builder SetMaxStreams(int maxStreams) => this;

            public Builder SetAudioAttributes(AudioAttributes attributes) => this;

            public SoundPool Build() => new SoundPool();
        }
    }
}
