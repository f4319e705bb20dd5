/*
 * Drives the reporting sidebar of the running app through its own views and checks both the
 * in-memory report and what it writes to disk. The constructor sets the licence, developer flag
 * and B-scan mode before relaunching, so every test starts from an empty report with the Reporting
 * panel open and its list empty. Items come in two ways: Seed calls the sidebar's add callback
 * directly, while Pick and Type go through the picker result and the caption keyboard. Rows and
 * Touch then act on list rows with built touch events. Results are read from Report.Items, from
 * config.json under Report.BasePath, from the generated PDF, and from the intents kept in the
 * Activity class's non-public Outside list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Jalbetor.Classes;
using Jalbetor.UI;
using Jalbetor.UI.Sidebars;
using Jalbetor.UI.Controls;
using Jalbetor.Utils;
using Xunit;

namespace Jalbetor.Tests
{
    /// <summary>The report, from the start behind the licence gate, in developer mode, on the Reporting tab of B-scan mode.</summary>
    [Collection("App")]
    public class ReportingTests
    {
        /// <summary>
        /// The fixture shared through the "App" collection; xUnit runs the tests of one collection
        /// one after another, so each test has the app to itself while it runs.
        /// </summary>
        private readonly AppFixture _app;
        /// <summary>
        /// The activity returned by the relaunch below; Sidebar and List read through it, so they
        /// always reach the views of this launch.
        /// </summary>
        private readonly MainActivity _main;

        public ReportingTests(AppFixture app)
        {
            _app = app;
            // These are written before Relaunch so that the launch which follows already sees
            // them.
            AppSettings.LicenseType = LicenseType.SW1;
            CoreLibrary.AppSettings.IsDeveloperEnabled = true;
            AppSettings.Mode = ModeOption.Bscan;
            _main = _app.Relaunch();
            _app.Run(() =>
            {
                // Report lives on MainApplication rather than on the activity, so it is cleared
                // here to drop items left by earlier tests.
                Report.Clear();
                // The new sidebar's list may still hold the items of before; it is loaded again the app's own way.
                Sidebar.RefreshList();
                // The tab toggles: it is pressed only when the panel is not open already.
                if (Sidebar.FindViewById(Resource.Id.addBtn).IsShown != true) Click(_main.SidebarTabs, Resource.Id.sidebar_config_scheme);
            });
            // Both waits poll until the condition holds; the second allows up to 90 seconds for
            // the list to drop the rows of before.
            _app.WaitFor(() => Sidebar.FindViewById(Resource.Id.addBtn).IsShown == true);
            // The loading runs on the thread pool, which the app's own workers keep busy on a loaded machine.
            _app.WaitFor(() => List.ChildCount == 0, 90000);
        }

        /// <summary>
        /// Re-read on every use, as are Sidebar and List below, so each follows what the app holds
        /// at that moment.
        /// </summary>
        private static Reporting Report => MainApplication.Report;

        private ReportingSidebar Sidebar => (ReportingSidebar) _main.SidebarContent.GetContent(SidebarContentType.Reporting);

        private RecyclerView List => Sidebar.FindViewById<RecyclerView>(Resource.Id.list);

        /// <summary>The list and its rows, given the sizes their content would take (the stand-in lays out no weights nor wrap_content).</summary>
        private void Rows(int count)
        {
            // The adapter fills the list after the items change, so the rows are waited for first.
            // The list is then fixed at 600×1000 and each row given a height of at least 200,
            // which is the 200 move the drag in ReorderByDrag relies on.
            _app.WaitFor(() => List.ChildCount == count);
            _app.Run(() =>
            {
                List.LayoutParameters = new ViewGroup.LayoutParams(600, 1000);
                for (var i = 0; i < count; i++) List.GetChildAt(i).SetMinimumHeight(200);
            });
        }

        /// <summary>
        /// Read on the main thread, so it sees the order the UI last left in the report.
        /// </summary>
        private string[] Titles() => _app.Run(() => Report.Items.Select(i => i.Title).ToArray());

        /// <summary>Adds items the way the keyboard's done hands them on, each with a 200×100 picture.</summary>
        private void Seed(params string[] titles) => _app.Run(() =>
        {
            // Each title gives one item with a solid 200×100 picture and a text of "Notes on "
            // plus the title and twelve repeats of a phrase, long enough to wrap over several
            // lines in the PDF.
            foreach (var title in titles)
            {
                var bitmap = Bitmap.CreateBitmap(200, 100, Bitmap.Config.Argb8888);
                bitmap.EraseColor(Color.Argb(255, 30, 90, 200));
                Sidebar.OnAddItem(bitmap, title, "Notes on " + title + string.Concat(Enumerable.Repeat(", seen along the weld", 12)));
            }
        });

        /// <summary>A finger on the list: down on a row's middle, one move by (dx, dy) after the given time, up.</summary>
        private void Touch(int row, float dx, float dy, long heldMs) => _app.Run(() =>
        {
            // x is the list's horizontal middle and y the middle of the row in list coordinates.
            var view = List.GetChildAt(row);
            float x = List.Width / 2f, y = (view.Top + view.Bottom) / 2f;
            // All three events share down time 0, so the move's event time is heldMs itself:
            // ReorderByDrag holds 1000 ms before moving, DeleteBySwipeAsksFirst only 50. The up
            // follows 10 ms later at the same point.
            List.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            List.DispatchTouchEvent(MotionEvent.Obtain(0, heldMs, MotionEventActions.Move, x + dx, y + dy, 0));
            List.DispatchTouchEvent(MotionEvent.Obtain(0, heldMs + 10, MotionEventActions.Up, x + dx, y + dy, 0));
        });

        /// <summary>
        /// Clicks the view directly without touch dispatch; if the id is not found under root, the
        /// call throws.
        /// </summary>
        private static void Click(View root, int id) => root.FindViewById(id).PerformClick();

        /// <summary>The intents handed to outside apps, oldest first.</summary>
        private static List<Intent> Outside() =>
            new List<Intent>((List<Intent>) typeof(Android.App.Activity).GetField("Outside", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

        /// <summary>
        /// Indexes the intent's non-public Extras dictionary, so a missing name throws
        /// KeyNotFoundException rather than returning null.
        /// </summary>
        private static object Extra(Intent intent, string name) =>
            ((Dictionary<string, object>) typeof(Intent).GetField("Extras", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(intent))[name];

        /// <summary>The content of the report keyboard showing, or null.</summary>
        private static View Keyboard() =>
            AppFixture.Popups()
            .Select(p => p.ContentView).LastOrDefault(v => v.FindViewById(Resource.Id.field_title) != null);

        /// <summary>Fills the report keyboard showing and presses its enter key.</summary>
        private void Type(string title, string text)
        {
            // The popup is waited for first; the title and text are both set before enter is
            // pressed, so the press sees both.
            _app.WaitFor(() => Keyboard() != null);
            _app.Run(() =>
            {
                Keyboard().FindViewById<EditText>(Resource.Id.field_title).Text = title;
                Keyboard().FindViewById<EditText>(Resource.Id.field_text).Text = text;
                Click(Keyboard(), Resource.Id.btn_enter);
            });
        }

        private static string ImageFile(Bitmap.CompressFormat format, string name, int width, int height)
        {
            // A GUID keeps each call's file apart and the given name supplies the extension; the
            // bitmap is one solid colour, written at quality 90 in the given format.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + name);
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.EraseColor(Color.Argb(255, 200, 30, 30));
            using (var file = File.Create(path)) bitmap.Compress(format, 90, file);
            return path;
        }

        /// <summary>Presses Add and answers its document request with the file, as the picker would.</summary>
        private void Pick(string file)
        {
            // The Add press must have recorded an open-document request for images. The answer
            // then goes straight into MainActivity's non-public OnActivityResult with request code
            // 101 and Result.Ok, as it would after a pick.
            _app.Run(() => Click(Sidebar, Resource.Id.addBtn));
            var request = Outside().Last();
            Assert.Equal(Intent.ActionOpenDocument, request.Action);
            Assert.Equal("image/*", request.Type);
            var answer = new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(file)));
            _app.Run(() => typeof(MainActivity).GetMethod("OnActivityResult", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_main, new object[] { 101, Android.App.Result.Ok, answer }));
        }

        [Fact]
        public void AddPictureFromDocument()
        {
            Pick(ImageFile(Bitmap.CompressFormat.Png, ".png", 64, 48));
            _app.WaitFor(() => Keyboard() != null);
            // The first picked picture is offered the title "loaded_image 1".
            Assert.Equal("loaded_image 1", _app.Run(() => Keyboard().FindViewById<EditText>(Resource.Id.field_title).Text));
            Type("Weld A", "Root crack");
            // The row appears and the keyboard closes once the item is accepted.
            _app.WaitFor(() => List.ChildCount == 1 && Keyboard() == null);

            // An empty title is refused with a message: the keyboard stays and nothing is added.
            Pick(ImageFile(Bitmap.CompressFormat.Jpeg, ".jpg", 40, 40));
            // Toasts are read from the console, so Console.Out is swapped while typing and put
            // back in finally even if Type throws.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Type("  ", "no title"); }
            finally { Console.SetOut(console); }
            Assert.Contains("Toast: " + _main.GetText(Resource.String.NAME_MISSING), output.ToString());
            Assert.NotNull(_app.Run(Keyboard));
            Assert.Single(Report.Items);
            // An empty text is accepted; only the title is required.
            Type("Weld B", "");
            _app.WaitFor(() => List.ChildCount == 2 && Keyboard() == null);

            // config.json must list both items in order, each item must have its own file, and the
            // second stored picture keeps the 40-pixel width of its source.
            var folder = Report.BasePath;
            var json = File.ReadAllText(System.IO.Path.Combine(folder, "config.json"));
            Assert.Equal(new[] { "Weld A", "Weld B" }, Reporting.Deserialize(json).Items.Select(i => i.Title));
            Assert.Equal("Root crack", Report.Items[0].Text);
            Assert.NotEqual(Report.Items[0].FileName, Report.Items[1].FileName);
            var stored = BitmapFactory.DecodeFile(System.IO.Path.Combine(folder, Report.Items[1].FileName));
            Assert.Equal(40, stored.Width);
        }

        [Fact]
        public void ScreenCaptureByLongPress()
        {
            // A long press on the sidebar tabs captures the screen and opens the keyboard with the
            // title "bscan 1".
            _app.Run(() => _main.SidebarTabs.PerformLongClick());
            _app.WaitFor(() => Keyboard() != null);
            Assert.Equal("bscan 1", _app.Run(() => Keyboard().FindViewById<EditText>(Resource.Id.field_title).Text));
            Type("bscan 1", "");
            _app.WaitFor(() => Report.Items.Count == 1);
            var image = BitmapFactory.DecodeFile(System.IO.Path.Combine(Report.BasePath, Report.Items[0].FileName));
            // The capture is as wide as the window's decor view.
            Assert.Equal(_main.Window.DecorView.Width, image.Width);
            // The picture shows what the app's views draw where they are: the B-scan chart's axes inside its rectangle.
            var (x, y, w, h) = _app.Run(() =>
            {
                var chart = _app.BscanPlot.FindViewById(Resource.Id.bscan);
                var at = new int[2];
                chart.GetLocationOnScreen(at);
                return (at[0], at[1], chart.Width, chart.Height);
            });
            // Passes when at least one pixel in the chart's screen rectangle is not 0. Index i
            // walks the rectangle row by row: with w = 100, i = 250 is column 50 of row 2.
            Assert.Contains(Enumerable.Range(0, w * h), i => image.GetPixel(x + i % w, y + i / w) != 0);
        }
    
        [Fact]
        public void EditCaption()
        {
            Seed("Alpha");
            // A click on the row opens the keyboard filled with the item's current title.
            _app.Run(() => List.GetChildAt(0).PerformClick());
            _app.WaitFor(() => Keyboard() != null);
            Assert.Equal("Alpha", _app.Run(() => Keyboard().FindViewById<EditText>(Resource.Id.field_title).Text));
            Type("Alpha edited", "New notes");
            _app.WaitFor(() => Keyboard() == null);
            // The edit must reach both config.json and the row's title view.
            var json = File.ReadAllText(System.IO.Path.Combine(Report.BasePath, "config.json"));
            Assert.Equal("New notes", Reporting.Deserialize(json).Items.Single(i => i.Title == "Alpha edited").Text);
            Assert.Equal("Alpha edited", _app.Run(() => List.GetChildAt(0).FindViewById<TextView>(Resource.Id.TitleText).Text));
        }

        [Fact]
        public void ReorderByDrag()
        {
            Seed("Alpha", "Beta");
            Rows(2);
            // A 1000 ms hold on the first row and then a 200 move down, one row's minimum height,
            // swaps the two rows. The new order must show in Items and in config.json alike.
            Touch(0, 0, 200, 1000);
            Assert.Equal(new[] { "Beta", "Alpha" }, Titles());
            var json = File.ReadAllText(System.IO.Path.Combine(Report.BasePath, "config.json"));
            Assert.Equal(new[] { "Beta", "Alpha" }, Reporting.Deserialize(json).Items.Select(i => i.Title));
        }

        [Fact]
        public void DeleteBySwipeAsksFirst()
        {
            Seed("Alpha", "Beta");
            Rows(2);
            // The path is taken before the swipe, while Items[0] is still Alpha.
            var file = System.IO.Path.Combine(Report.BasePath, Report.Items[0].FileName);
            // The row goes away toward the screen's edge: left, or right when left-handed.
            var width = _app.Run(() => List.Width) * (AppSettings.Layout == ConfigLayout.LeftHanded ? -1 : 1);
            // Because width is negated for the left-handed layout, -0.8 × width moves left in the
            // usual layout and right when left-handed; with a 600-wide list that is -480 or +480.
            Touch(0, -0.8f * width, 0, 50);
            // Answering no keeps both items in their order.
            _app.Answer(false);
            Assert.Equal(new[] { "Alpha", "Beta" }, Titles());
            Touch(0, -0.8f * width, 0, 50);
            _app.Answer(true);
            // Answering yes removes the item, deletes its picture file and leaves one row.
            Assert.Equal(new[] { "Beta" }, Titles());
            Assert.False(File.Exists(file));
            Assert.Equal(1, _app.Run(() => List.ChildCount));
        }

        [Fact]
        public void ClearAllAsksFirst()
        {
            Seed("Alpha", "Beta");
            // The folder is captured first because it must no longer exist after the clear.
            var folder = Report.BasePath;
            _app.Run(() => Click(Sidebar, Resource.Id.clearBtn));
            _app.Answer(false);
            // Refusing the question keeps both items.
            Assert.Equal(2, Titles().Length);
            _app.Run(() => Click(Sidebar, Resource.Id.clearBtn));
            _app.Answer(true);
            Assert.Empty(Titles());
            Assert.False(Directory.Exists(folder));
            // The rows go after the report does, so the list is waited for.
            _app.WaitFor(() => List.ChildCount == 0);
        }

        /// <summary>Presses Generate and waits for the whole PDF (the loader is shared with other work, so it is no sign).</summary>
        private string Generate()
        {
            _app.Run(() => Click(Sidebar, Resource.Id.generateBtn));
            // Only a path whose file already ends in "%%EOF\n" counts as finished; the pattern
            // match skips the file check while ReportDocument is not a string.
            _app.WaitFor(() => Report.ReportDocument is string path && Ends(path, "%%EOF\n"));
            return Report.ReportDocument;
        }

        private static bool Ends(string path, string tail)
        {
            // The share flags allow the read while the generator still holds the file open for
            // writing or deleting.
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // A file shorter than the tail cannot end with it, and this keeps the seek from
                // going before the start.
                if (file.Length < tail.Length) return false;
                file.Seek(-tail.Length, SeekOrigin.End);
                var bytes = new byte[tail.Length];
                file.ReadExactly(bytes);
                // The comparison is exact, so a file ending in "%%EOF\r\n" or without the final
                // newline does not count.
                return System.Text.Encoding.ASCII.GetString(bytes) == tail;
            }
        }

        [Fact]
        public void GenerateReportPdf()
        {
            // Three seeded items, each with the long wrapping text.
            Seed("Alpha", "Beta", "Gamma");
            var path = Generate();
            // Completed is a non-public static list on DownloadManager, read by reflection and
            // searched under its own lock.
            var downloads = (List<string>) typeof(Android.App.DownloadManager).GetField("Completed", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The download is listed once the file is written: wait for it.
            _app.WaitFor(() => { lock (downloads) return downloads.Contains(path); });
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                // Three items make two pages: Alpha and Beta on the first, Gamma on the second.
                Assert.Equal(2, pdf.NumberOfPages);
                var first = pdf.GetPage(1);
                // The width is compared with precision 0, so it is rounded to whole units first.
                Assert.Equal(2100, first.Width, 0);
                Assert.Contains("Alpha", first.Text);
                Assert.Contains("Notes on Beta", string.Join(" ", first.GetWords().Select(w => w.Text)));
                // Both pictures on page 1 are drawn 2050 wide, 50 narrower than the page.
                Assert.Equal(new[] { 2050.0, 2050.0 }, first.GetImages().Select(i => Math.Round(i.Bounds.Width)));
                // Two header bars, full width, 60 high, light blue.
                var bars = first.Paths.Where(p => p.IsFilled).Select(p => (p.GetBoundingRectangle().Value.Width, p.GetBoundingRectangle().Value.Height,
                    Math.Round(p.FillColor.ToRGBValues().g * 255)));
                // The filled paths are exactly the two header bars; the third value is the green
                // channel scaled to 0–255.
                Assert.Equal(new[] { (2050.0, 60.0, 229.0), (2050.0, 60.0, 229.0) }, bars);
                Assert.Contains("Gamma", pdf.GetPage(2).Text);
                // The text wraps inside the page: the title's line and at least two lines of text.
                var words = pdf.GetPage(2).GetWords().ToList();
                // Word bottoms are rounded before counting, so words on one line count once; three
                // distinct lines means the text has wrapped.
                Assert.True(words.Select(w => Math.Round(w.BoundingBox.Bottom)).Distinct().Count() >= 3);
                // No word may reach past 2075, which is 25 inside the right edge of a 2100-wide
                // page.
                Assert.All(words, w => Assert.True(w.BoundingBox.Right <= 2075));
                Assert.Single(pdf.GetPage(2).GetImages());
            }
        }

        [Fact]
        public void ViewAndShareHandTheFileOn()
        {
            Seed("Alpha");
            // Before any PDF exists, View shows an alert with the not-exists message instead of
            // handing anything on.
            _app.Run(() => Click(Sidebar, Resource.Id.viewBtn));
            var alert = _app.Run(() => ((Alert) _main.SupportFragmentManager.FindFragmentByTag(Alert.TAG)).View.FindViewById<TextView>(Resource.Id.dialog_text).Text);
            Assert.Equal(_main.GetText(Resource.String.MSG_REPORT_NOT_EXISTS), alert);
            // The alert's overlay is clicked so the alert is out of the way before the next step.
            _app.Run(() => Click(((Alert) _main.SupportFragmentManager.FindFragmentByTag(Alert.TAG)).View, Resource.Id.dialog_overlay));

            var path = Generate();
            _app.Run(() => Click(Sidebar, Resource.Id.viewBtn));
            // The check compares path endings because the intent's data is a URI string rather
            // than a plain path.
            var view = Outside().Last();
            Assert.Equal(Intent.ActionView, view.Action);
            Assert.EndsWith(new Uri(path).AbsolutePath, view.Data.ToString());

            _app.Run(() => Click(Sidebar, Resource.Id.shareBtn));
            // Share hands on an intent that carries the send intent as ExtraIntent. Its stream
            // names the same PDF and its text contains the current year.
            var send = (Intent) Extra(Outside().Last(), Intent.ExtraIntent);
            Assert.Equal(Intent.ActionSend, send.Action);
            Assert.Equal("application/pdf", send.Type);
            Assert.EndsWith(new Uri(path).AbsolutePath, Extra(send, Intent.ExtraStream).ToString());
            Assert.Contains(DateTime.Now.Year.ToString(), (string) Extra(send, Intent.ExtraText));
        }
    }
}
