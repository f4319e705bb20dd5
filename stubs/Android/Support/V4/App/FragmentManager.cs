// Stand-in for Android.Support.V4.App.FragmentManager and FragmentTransaction: the fragments of an activity, added and removed on the main thread.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Support.V4.App
{
    /// <summary>Keeps an activity's fragments by tag.</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) => Host = host;

        internal FragmentActivity Host { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>The added fragment with the tag, or null.</summary>
        public Fragment FindFragmentByTag(string tag) => _fragments.FindLast(f => f.Tag == tag);

        internal void Add(Fragment fragment, string tag)
        {
            if (_fragments.Contains(fragment)) throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            _fragments.Add(fragment);
            fragment.Create(this, tag);
        }

        internal void Remove(Fragment fragment)
        {
            if (!_fragments.Remove(fragment)) return;
            fragment.Destroy();
        }
    }

    /// <summary>Fragment changes applied together on commit (at once on the main thread, else queued there).</summary>
    public partial class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _steps = new List<Action>();
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _steps.Add(() => _manager.Add(fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _steps.Add(() => _manager.Remove(fragment));
            return this;
        }

        public int Commit()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            if (Looper.MainLooper.IsCurrentThread) Run();
            else new Handler(Looper.MainLooper).Post(Run);
            return -1;
        }

        private void Run()
        {
            foreach (var step in _steps) step();
        }
    }
}
