/*
 * Checks that TextAdapter inflates its rows from the app's layout. A ListView over two strings in
 * a bare activity must have two children, and the second shows "second" in Text1.
 */
using System.Collections.Generic;
using Android.Widget;
using Jalbetor.Adapters;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>Views the app builds from its layout files.</summary>
    [Collection("App")]
    public class InflaterTests
    {
        private sealed class RowsActivity : Activity
        {
        }

        [Fact]
        public void ListRowsAreInflatedFromTheAdaptersLayout()
        {
            var activity = new RowsActivity();
            var list = new ListView(activity) { Adapter = new TextAdapter(activity, new List<string> { "first", "second" }) };

            Assert.Equal(2, list.ChildCount);
            Assert.Equal("second", list.GetChildAt(1).FindViewById<TextView>(Resource.Id.Text1).Text);
        }
    }
}
