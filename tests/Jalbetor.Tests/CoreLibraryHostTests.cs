/*
 * Checks the CoreLibrary parts that need the Android host: the measure unit written to the
 * shared-preferences XML in the data folder, string lookup by resource name, a MultiStateButton
 * set up from a fake attribute set, and locale switching. These tests change state shared by the
 * whole process, the measure unit and the default locale. Each one sets it back before returning,
 * so later tests in the App collection start from Mm and "en".
 */
using System.IO;
using Application = Android.App.Application;
using Android.Util;
using CoreLibrary;
using CoreLibrary.Controls;
using CoreLibrary.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>CoreLibrary's jobs that rest on the host: stored settings, resources by name, controls set up from layout attributes.</summary>
    [Collection("App")]
    public class CoreLibraryHostTests
    {
        /// <summary>
        /// A minimal IAttributeSet built from a flat list of names and values. Pair i sits at
        /// indexes 2i and 2i+1, so six strings give AttributeCount 3. Lookup by namespace and name
        /// always returns null, so only lookups by index find anything.
        /// </summary>
        private sealed class Attrs : Java.Lang.Object, IAttributeSet
        {
            private readonly string[] _pairs;
            public Attrs(params string[] pairs) => _pairs = pairs;
            public int AttributeCount => _pairs.Length / 2;
            public string GetAttributeName(int index) => _pairs[2 * index];
            public string GetAttributeValue(int index) => _pairs[2 * index + 1];
            public string GetAttributeValue(string namespaceURI, string name) => null;
        }

        [Fact]
        public void SettingsAreStoredInTheDataFolderAtOnce()
        {
            AppSettings.Unit = MeasureUnit.Inch;
            // When ANDROID_DATA_DIR is unset or empty, the data folder is taken as android-data
            // under the temp path.
            var dir = System.Environment.GetEnvironmentVariable("ANDROID_DATA_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "android-data");
            var file = Path.Combine(dir, "shared_prefs", Application.Context.PackageName + "_preferences.xml");
            // The file read comes straight after the setter, and the test calls no commit, so the
            // value must already be written, with Inch stored as 2.
            Assert.Contains("name=\"pref_measure_unit\">2<", File.ReadAllText(file));
            Assert.Equal(MeasureUnit.Inch, AppSettings.Unit);
            AppSettings.Unit = MeasureUnit.Mm;
        }

        [Fact]
        public void TranslatorFindsStringsByName()
        {
            Assert.Equal("Bluetooth is not available on this device.", Translator.Translate(Application.Context, "Error_Bluetooth_NotAvailable"));
            // An unknown name comes back unchanged rather than as an error or null.
            Assert.Equal("no_such_string", Translator.Translate(Application.Context, "no_such_string"));
        }

        [Fact]
        public void MultiStateButtonTakesLayoutAttributesAndCycles()
        {
            // The button starts from the "three" state given in the layout attributes. With
            // maxStates 3, one click wraps it round to One.
            var button = new MultiStateButton(Application.Context, new Attrs("app:maxStates", "3", "app:state", "three", "app:checked", "true"));
            Assert.Equal(StateButtonType.Three, button.State);
            button.PerformClick();
            Assert.Equal(StateButtonType.One, button.State);
            button.RefreshDrawableState();
            // After RefreshDrawableState, the drawable state carries both the custom state_one
            // attribute and the platform's checked state.
            Assert.Contains(CoreLibrary.Resource.Attribute.state_one, button.DrawableState);
            Assert.Contains(Android.Resource.Attribute.StateChecked, button.DrawableState);
        }

        [Fact]
        public void LocaleIsStoredAndSplitIntoLanguageAndCountry()
        {
            // The whole tag "pt_BR" is stored as Language. It is split into language "pt" and
            // country "BR" for the context and the default locale.
            var context = LocaleHelper.SetLocale(Application.Context, "pt_BR");
            Assert.Equal("pt_BR", LocaleHelper.Language);
            Assert.Equal("BR", context.Resources.Configuration.Locale.Country);
            Assert.Equal("pt", Java.Util.Locale.Default.Language);
            // Resetting to "en" leaves the default locale as plain "en" with no country, as the
            // next line checks.
            LocaleHelper.SetLocale(Application.Context, "en");
            Assert.Equal("en", Java.Util.Locale.Default.ToString());
        }
    }
}
