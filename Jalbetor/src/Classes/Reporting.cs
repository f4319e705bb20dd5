/*
 * Builds a picture report: each item is a PNG in a "reporting" subfolder of the current
 * measurement's folder, with a title and optional text, and the list is kept in config.json beside
 * the images. Setting BasePath discards the in-memory items and, with storage permission, reloads
 * the list when the folder already exists. Adding, removing and swapping items rewrite the config
 * (adding only when the image was saved) and delete any report.pdf made earlier. GenerateReport
 * lays out two items per page into report.pdf, and each ReportItem finds its image through its
 * owner's BasePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Android.OS;
using Android.Graphics;
using Android.Content;
using Android.Graphics.Pdf;
using Android.Text;
using Newtonsoft.Json;

using CoreLibrary.Utils;
using MikePhil.Charting.Util;

using Jalbetor.Utils;

using static Jalbetor.MainApplication;
using Color = Android.Graphics.Color;
using Path = System.IO.Path;
using JsonSerializer = CoreLibrary.Utils.JsonSerializer;

namespace Jalbetor.Classes
{
    [System.Runtime.Serialization.DataContract]
    public class Reporting
    {
        #region Constants

        /// <summary>
        /// Имя папки отчета
        /// </summary>
        private const string FOLDER_NAME = "reporting";
        /// <summary>
        /// Имя файла отчета
        /// </summary>
        private const string REPORT_FILE = "report.pdf";
        /// <summary>
        /// Имя файла конфигурации
        /// </summary>
        private const string CONFIG_FILE = "config.json";

        #endregion

        #region Data members

        [System.Runtime.Serialization.DataMember]
        [JsonProperty("items")]
        public List<ReportItem> Items { get; set; } = new List<ReportItem>();

        #endregion

        #region Fields

        /// <summary>
        /// The "reporting" folder itself, not the folder given to BasePath; null means no location
        /// is set.
        /// </summary>
        private string _basePath;

        /// <summary>
        /// Static, so every instance posts to the one looper thread; it is assigned on that thread,
        /// not in the constructor.
        /// </summary>
        private static Handler _handler;

        /// <summary>
        /// Stays 1 once the first constructor claims it, so later constructions skip starting
        /// another looper.
        /// </summary>
        private static int _looperStarted;

        #endregion

        #region Constructors

        /// <summary>
        /// The first instance starts a looper on a pool thread, shared by all instances, so RunMethod
        /// can post work to it. _handler stays null until that thread runs, so RunMethod must not be
        /// called immediately after the first construction.
        /// </summary>
        public Reporting()
        {
            if (Interlocked.Exchange(ref _looperStarted, 1) == 0)
            {
                ThreadPool.QueueUserWorkItem(delegate (object state)
                {
                    // Prepare must precede the Handler so the handler binds to this pool thread's
                    // queue; Loop then keeps the thread serving posted actions.
                    Looper.Prepare();
                    _handler = new Handler();
                    Looper.Loop();
                });
            }
        }

        #endregion

        #region Properties

        public string BasePath
        {
            get => _basePath;
            // Items are reset before any load, so without storage permission the list is empty
            // rather than the previous folder's; the path is still stored but the disk is not
            // touched. An existing folder is loaded, while a freshly created one has nothing to
            // load.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _basePath = null;
                    ResetItems();
                    return;
                }

                _basePath = Path.Combine(value, FOLDER_NAME);
                ResetItems();
                if (Permissions.CheckStoragePermission(Android.App.Application.Context))
                {
                    if (!Directory.Exists(_basePath))
                        Directory.CreateDirectory(_basePath);
                    else LoadConfig();
                }
            }
        }

        /// <summary>
        /// Unlike ReportPath, gives null until report.pdf has actually been written, so callers can
        /// tell whether a report exists.
        /// </summary>
        public string ReportDocument
        {
            get
            {
                if (String.IsNullOrEmpty(_basePath))
                    return null;

                string docPath = ReportPath;
                if (!File.Exists(docPath))
                    return null;

                return docPath;
            }
        }

        protected string ReportPath
        {
            get
            {
                if (String.IsNullOrEmpty(_basePath))
                    return null;

                return Path.Combine(_basePath, REPORT_FILE);
            }
        }

        #endregion

        #region Methods

        public void Reset()
        {
            ResetItems();
            ResetBasePath();
        }

        /// <summary>
        /// Uses the A-scan root in Ascan mode and the current measurement's FilePath in the other
        /// three; any other mode leaves path null, which clears BasePath and the items.
        /// </summary>
        public void ResetBasePath()
        {
            string path = null;
            switch (AppSettings.Mode)
            {
                case ModeOption.Ascan:
                    path = FileHelper.AscansAbsolutePath;
                    break;
                case ModeOption.Bscan:
                    path = CurrentBscan.FilePath;
                    break;
                case ModeOption.Map:
                    path = CurrentMap.FilePath;
                    break;
                case ModeOption.Crack:
                    path = CurrentCrack.FilePath;
                    break;
            }

            BasePath = path;
        }

        /// <summary>
        /// The action runs later on the looper thread, not on the caller's; this method returns
        /// before it runs.
        /// </summary>
        public void RunMethod(Action method)
        {
            _handler.Post(method);
        }

        public void Save()
        {
            // SaveConfig does not create the folder, so it is made here first.
            if (!Directory.Exists(_basePath))
                Directory.CreateDirectory(_basePath);

            SaveConfig();
        }

        /// <summary>
        /// Images, config and report go with the folder; _basePath is kept, so a later AddItem
        /// recreates the folder.
        /// </summary>
        public void Clear()
        {
            if (Directory.Exists(_basePath))
                Directory.Delete(_basePath, true);

            ResetItems();
        }

        /// <summary>
        /// The image is written first, and the item is added and persisted only when SaveBitmap
        /// reports success; the existing report is deleted either way.
        /// </summary>
        public void AddItem(Bitmap image, string title, string text = null)
        {
            if (!Directory.Exists(_basePath))
                Directory.CreateDirectory(_basePath);

            string imgName = FileHelper.GenerateName() + ".png";
            // Names have a one-second resolution: a later image of the same second gets a number.
            for (int n = 1; File.Exists(Path.Combine(_basePath, imgName)); n++)
                imgName = FileHelper.GenerateName() + "_" + n + ".png";
            if (FileHelper.SaveBitmap(image, Path.Combine(_basePath, imgName)))
            {
                Items.Add(new ReportItem(this)
                {
                    FileName = imgName,
                    Title = title,
                    Text = text
                });
                SaveConfig();
            }

            DeleteReport();
        }

        /// <summary>
        /// Out-of-range indexes are ignored. The image file is deleted before the item leaves the
        /// list, because Clear resolves it through the owner's path and the item's file name.
        /// </summary>
        public void RemoveItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;

            Items[index].Clear();
            Items.RemoveAt(index);

            SaveConfig();
            DeleteReport();
        }

        /// <summary>
        /// Order decides page layout, so the config is saved and the old report removed; equal
        /// indexes are accepted and still do both.
        /// </summary>
        public void SwapItems(int index1, int index2)
        {
            if (index1 < 0 || index1 >= Items.Count)
                return;

            if (index2 < 0 || index2 >= Items.Count)
                return;

            ReportItem buf = Items[index1];
            Items[index1] = Items[index2];
            Items[index2] = buf;

            SaveConfig();
            DeleteReport();
        }

        /// <summary>
        /// Pages are 2100×2970 canvases holding two items: item 2i at y = 25 and item 2i+1 at y =
        /// 1460. E.g. 3 items give Ceiling(1.5) = 2 pages, the second with only its top slot used.
        /// An empty list returns null without touching any file.
        /// </summary>
        public string GenerateReport()
        {
            int pagesCount = (int)Math.Ceiling(Items.Count / 2.0f);
            if (pagesCount <= 0)
                return null;

            PdfDocument doc = new PdfDocument();
            float titleSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(16.0f);
            float textSize = MikePhil.Charting.Util.Utils.ConvertDpToPixel(14.0f);
            // Places the title baseline in the 60-pixel header band: with a 48-pixel title size
            // the offset is (60 + 48) / 2 = 54.
            float titleOffsetY = (60 + titleSize) / 2;

            Paint rectPaint = new Paint();
            rectPaint.SetStyle(Paint.Style.Fill);
            rectPaint.SetPathEffect(null);
            rectPaint.Color = Color.Argb(255, 189, 229, 250);

            Paint fontPaint = new Paint(PaintFlags.AntiAlias)
            {
                TextAlign = Paint.Align.Left,
                Color = Color.Argb(255, 0, 0, 0)
            };

            // Draws one item from startY: a 60-pixel light-blue header with the bold title, the
            // image 10 pixels below at 2050 pixels wide, then the wrapped text 10 pixels below the
            // image.
            void AddReportItem(ReportItem item, Canvas v, int startY)
            {
                int y = startY;

                Bitmap img = BitmapFactory.DecodeFile(Path.Combine(BasePath, item.FileName),
                    new BitmapFactory.Options
                    {
                        InPreferredConfig = Bitmap.Config.Argb8888
                    });

                Rect headerRect = new Rect(25, y, 2075, y + 60);
                v.DrawRect(headerRect, rectPaint);
                if (!String.IsNullOrEmpty(item.Title))
                {
                    fontPaint.SetTypeface(Typeface.DefaultBold);
                    fontPaint.TextSize = titleSize;
                    v.DrawText(item.Title, 35, y + titleOffsetY, fontPaint);
                }

                y = headerRect.Bottom + 10;

                // Keeps the aspect ratio at 2050 pixels wide, in integer math: a 1000×500 image
                // becomes 2050×1025.
                int h = img.Height * 2050 / img.Width;

                Bitmap imgScaled = Bitmap.CreateScaledBitmap(img, 2050, h, false);
                v.DrawBitmap(imgScaled, 25, y, null);
                imgScaled.Recycle();

                y = y + h + 10;
                if (!String.IsNullOrEmpty(item.Text))
                {
                    fontPaint.SetTypeface(Typeface.Default);
                    fontPaint.TextSize = textSize;

                    StaticLayout staticLayout;
                    // Both branches wrap the text at the canvas width less 50 pixels, left-aligned
                    // with single spacing.
                    if (BuildHelper.IsAtLeastAPI28())
                    {
                        staticLayout = StaticLayout.Builder
                            .Obtain(item.Text, 0, item.Text.Length, new TextPaint(fontPaint), v.Width - 50)
                            .SetAlignment(Android.Text.Layout.Alignment.AlignNormal)
                            .SetLineSpacing(0.0f, 1.0f)
                            .Build();
                    }
                    else
                    {
                        staticLayout = new StaticLayout(item.Text, new TextPaint(fontPaint), v.Width - 50, Android.Text.Layout.Alignment.AlignNormal, 1.0f, 0.0f, false);
                    }

                    // Save and Restore undo the translation so the next item on the page is drawn
                    // in page coordinates.
                    v.Save();
                    v.Translate(35, y + textSize / 2.0f);
                    staticLayout.Draw(v);
                    v.Restore();
                }

                img.Recycle();
            }

            for (int i = 0; i < pagesCount; ++i)
            {
                PdfDocument.PageInfo pageInfo = new PdfDocument.PageInfo.Builder(2100, 2970, i + 1).Create();
                PdfDocument.Page page = doc.StartPage(pageInfo);
                Canvas pageCanvas = page.Canvas;

                int index1 = 2 * i;
                if (index1 < Items.Count)
                    AddReportItem(Items[index1], pageCanvas, 25);

                int index2 = 2 * i + 1;
                if (index2 < Items.Count)
                    AddReportItem(Items[index2], pageCanvas, 1460);

                doc.FinishPage(page);
            }

            string docPath = ReportPath;
            // FileMode.Create overwrites any earlier report.pdf.
            using (FileStream fs = new FileStream(docPath, FileMode.Create))
            {
                doc.WriteTo(fs);
                fs.Flush();
                fs.Close();
            }

            // Closed only after WriteTo, which needs the open document.
            doc.Close();

            return docPath;
        }

        /// <summary>
        /// Удаление файла отчета
        /// </summary>
        protected void DeleteReport()
        {
            string docPath = ReportDocument;
            if (!String.IsNullOrEmpty(docPath))
                File.Delete(docPath);
        }

        /// <summary>
        /// Copies by reflection each public Reporting property marked DataMember (here Items) from
        /// the loaded instance, so this object and its _basePath stay in place while the list is
        /// replaced.
        /// </summary>
        protected void CopyProperties(Reporting report)
        {
            var members = typeof(Reporting).GetProperties()
                .Where(prop => System.Attribute.IsDefined(prop, typeof(System.Runtime.Serialization.DataMemberAttribute), false));

            foreach (var member in members)
            {
                member.SetValue(this, member.GetValue(report));
            }
        }

        /// <summary>
        /// Only cached thumbnails are recycled; the image files on disk stay.
        /// </summary>
        protected void ResetItems()
        {
            foreach(ReportItem item in Items)
            {
                item.Recycle();
            }

            Items = new List<ReportItem>();
        }

        /// <summary>
        /// FileMode.Create truncates the old file, so it always holds the full current list.
        /// </summary>
        private void SaveConfig()
        {
            string configPath = Path.Combine(_basePath, CONFIG_FILE);
            using (FileStream fs = new FileStream(configPath, FileMode.Create, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(Serialize(this));
            }
        }

        /// <summary>
        /// A missing config.json leaves an empty list.
        /// </summary>
        private void LoadConfig()
        {
            string configPath = Path.Combine(_basePath, CONFIG_FILE);
            if (File.Exists(configPath))
            {
                using (FileStream fs = new FileStream(configPath, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs))
                {
                    string json = sr.ReadToEnd();
                    var report = Deserialize(json);
                    CopyProperties(report);
                }
            }
            else
            {
                ResetItems();
            }
        }

        public static Reporting Deserialize(string json)
        {
            return JsonSerializer.Deserialize<Reporting>(json);
        }

        public static string Serialize(Reporting data, bool pretty = false)
        {
            return JsonSerializer.Serialize(data, pretty);
        }

        #endregion
    }

    [System.Runtime.Serialization.DataContract]
    public class ReportItem
    {
        #region Fields

        /// <summary>
        /// Supplies the BasePath that FileName is resolved against.
        /// </summary>
        private readonly Reporting _owner;
        private Bitmap _image;

        #endregion

        #region Constructors

        /// <summary>
        /// Items made without an owner take the application-wide Report as theirs.
        /// </summary>
        public ReportItem()
        {
            _owner = Report;
        }

        public ReportItem(Reporting owner)
        {
            _owner = owner;
        }

        #endregion

        #region Data members

        [System.Runtime.Serialization.DataMember]
        [JsonProperty("file_name")]
        public string FileName { get; set; }

        [System.Runtime.Serialization.DataMember]
        [JsonProperty("title")]
        public string Title { get; set; }

        [System.Runtime.Serialization.DataMember]
        [JsonProperty("text")]
        public string Text { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// A cached 400-pixel-wide thumbnail: the full image is decoded, scaled with its aspect
        /// kept (2000×1000 gives 400×200), recycled, and the thumbnail reused until recycled. A
        /// missing or undecodable file gives null.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                if (_image != null && !_image.IsRecycled)
                    return _image;

                Bitmap i = RawImage;
                if (i == null)
                    return null;

                try
                {
                    int h = 400 * i.Height / i.Width;
                    _image = Bitmap.CreateScaledBitmap(i, 400, h, false);
                    i.Recycle();
                    return _image;
                }
                catch (System.NullReferenceException) { }

                return null;
            }
        }

        /// <summary>
        /// Decodes a new full-size bitmap on every read; the caller owns it, as Image does by
        /// recycling it.
        /// </summary>
        public Bitmap RawImage
        {
            get => BitmapFactory.DecodeFile(Path.Combine(_owner.BasePath, FileName), new BitmapFactory.Options
            {
                InPreferredConfig = Bitmap.Config.Argb8888
            });
        }

        public Reporting Owner => _owner;

        #endregion

        #region Methods

        public void Recycle()
        {
            _image?.Recycle();
            _image = null;
        }

        /// <summary>
        /// Deletes the image file and drops the thumbnail; the item stays in any list that holds
        /// it.
        /// </summary>
        public void Clear()
        {
            File.Delete(Path.Combine(_owner.BasePath, FileName));
            Recycle();
        }

        public static ReportItem Deserialize(string json)
        {
            return JsonSerializer.Deserialize<ReportItem>(json);
        }

        public static string Serialize(ReportItem data)
        {
            return JsonSerializer.Serialize(data);
        }

        #endregion
    }
}
