/*
 * Keeps a grid of measurement shots, each keyed by (x, y), together with the map's settings, and
 * stores the map on disk as one folder per map that holds a JSON config, a readable parameter
 * export, and one subfolder of binary data per shot. Unnamed maps use a shared temporary folder,
 * and naming a map moves that folder under the new name. The bounding box of occupied cells is
 * kept in _dataRect: AddItem grows it one shot at a time, and CalcArea rebuilds it after removals
 * or loads. SelectedDataArea combines this box, the area the textures allow and the cursor into
 * the region passed on for display and processing. Load, Save, Rename and Delete all derive their
 * folder from Name through FilePath, so each must change Name only at the point where the folder
 * on disk changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Compute;
using Jalbetor.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenTK;
using Size = System.Drawing.Size;
using Rect = Android.Graphics.Rect;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.Classes
{
	/// <summary>
	/// Карта измерений. Содержит все параметры Бскан, результаты расчётов и состояния для сдвигов сеткой
	/// </summary>
	[DataContract]
	public class MeasureMap
	{
		/// <summary>
		/// Имя файла настроек
		/// </summary>
		public const string CONFIG_FILE = "config.json";

		/// <summary>
		/// Имя файла экспорта параметров
		/// </summary>
		public const string EXPORT_PARAMS_FILE = "params.txt";

		/// <summary>
		/// Имя карты по-умолчанию. Использутеся как рабочая область (временная карта)
		/// </summary>
		public static readonly string DEFAULT_PATH = FileHelper.GetMapPath(DEFAULT_NAME);

		/// <summary>
		/// Имя карты по-умолчанию
		/// </summary>
		public const string DEFAULT_NAME = "tmp";

		/// <summary>
		/// Настройки карты
		/// </summary>
		[DataMember]
		[JsonProperty("config")]
		public MapConfig Config { get; set; } = new MapConfig();

		/// <summary>
		/// Элементы карты
		/// </summary>
		[DataMember]
		[JsonConverter(typeof(TupleDictionaryConverter))]
		public Dictionary<(int,int), MapShot> Items { get; protected set; } = new Dictionary<(int x, int y), MapShot>();

		/// <summary>
		/// Строб обработки данных для отображения в окне загрузки
		/// </summary>
		public IList<Strobe2D> Strobes { get; protected set; } = new List<Strobe2D>();

		/// <summary>
		/// Результат измерения скоростей. Размерность: [114, N]
		/// </summary>
		public float[] MeasureData { get; set; }

		/// <summary>
		/// Результат всех измерений. Размерность: [2064 * 114, N]
		/// </summary>
		public float[] RawData { get; set; }

		/// <summary>
		/// Результат обработки. Размерность: [700, 1140, N] XZY
		/// </summary>
		public float[] ReconstructedData { get; set; }

		/// <summary>
		/// Имя карты (двигателя).
		/// Если имя не задано, то карта: "tmp", по этому же пути будет сохранён/удалён Бскан и данные обработки.
		/// Если имя задано, то сохраняется в отдельной папке.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Путь к папке со всеми файлами карты (двигателя)
		/// </summary>
		public string FilePath => FileHelper.GetMapPath(IsDefault ? DEFAULT_NAME : Name);

		/// <summary>
		/// Дефолтная ли карта. Карта является дефолтной, если <see cref="Name"/> пустое или null
		/// </summary>
		public bool IsDefault => string.IsNullOrEmpty(Name);

		// Cursor

		private int _cursorX = 1;
		/// <summary>
		/// Курсор X
		/// </summary>
		public int CursorX
		{
 			get => _cursorX;
			// Writes are clamped, so 0 is stored as 1 and 150 as 99. Cursor properties carry no
			// DataMember, so they are not saved or copied when a map loads.
			set => _cursorX = MathHelper.Clamp(value, 1, 99);
		}

		private int _cursorY = 1;
		/// <summary>
		/// Курсор Y
		/// </summary>
		public int CursorY
		{
			get => _cursorY;
			// Clamped to [1; 99] in the same way as CursorX.
			set => _cursorY = MathHelper.Clamp(value, 1, 99);
		}

		// Size
		private readonly int[] _dataRect = { 1,1,1,1 };
		/// <summary>
		/// Область занятая данными (минимимальное описывающий прямоугольник)
		/// </summary>
		public Rect DataArea => new Rect(_dataRect[0], _dataRect[1], _dataRect[2], _dataRect[3]);

		/// <summary>
		/// Область занятая разрешенными данными по размеру загруженных волновых картин
		/// </summary>
		public Size AllowedDataSize
		{
			get
			{
				// Texture sizes of zero or less mean nothing is loaded yet, so the full 99 by 99
				// grid is allowed.
				var width = Config.TextureWidth;
				var depth = Config.TextureDepth;

				var size = new Size(99, 99);
				if (width <= 0 || depth <= 0)
				{
					return size;
				}

				var stepYPix = Config.StepYPixels;
				// Counts how many steps of the slice window fit in the texture depth, plus one for
				// the starting position. Example: depth 120, SliceCount 20, StepYPixels 10 gives
				// (100 / 10) + 1 = 11 rows.
				var depthPx = (int) ((depth - Config.SliceCount) / stepYPix) + 1;
				if (depthPx < size.Height)
				{
					size.Height = depthPx;
				}

				var stepXPix = Config.StepXPixels;
				// Same count across the width, using the SAFT image width as the window. Example:
				// width 1000, ImageWidth 400, step 20 gives 31 columns. Either count only ever
				// narrows the 99 limit.
				var widthPx = (int) ((width - SaftConfig.ImageWidth) / stepXPix) + 1;
				if (widthPx < size.Width)
				{
					size.Width = widthPx;
				}

				return size;
			}
		}

		public Rect AllowedDataArea
		{
			get
			{
				var allowedDataSize = AllowedDataSize;
				// Android Rect takes left, top, right, bottom, so this is the inclusive cell range
				// from (1, 1) to the allowed width and height.
				return new Rect(1, 1, allowedDataSize.Width, allowedDataSize.Height);
			}
		}

		/// <summary>
		/// Выбранная область для отображения в окне загрузки и в SAFT
		///
		/// В режиме мульти - это мин описывающий прямоугольник объектов
		/// В режиме Vertical - вертикальная линия курсора цели
		/// В режиме Horizontal - горизонтальная линия курсора цели
		/// В Single - только цель курсора цели
		/// </summary>
		public Rect SelectedDataArea
		{
			get
			{
				var grid = Config.GridType;
				// Multi returns the bounding box of every shot inside the allowed area, ignoring
				// shots that lie outside it.
				if (grid == ConfigMapGrid.Multi)
				{
					var my = DataArea;

					if (Items.Count <= 0)
					{
						// With no items, DataArea is the (1,1,1,1) placeholder set by CalcArea or
						// MakeDefault.
						return my;
					}

					var mirrorArea = AllowedDataArea;

					// The minimums start at the far edge and the maximums at the near edge, so the
					// first shot inside the area sets all four.
					int minTop = mirrorArea.Bottom, maxTop = mirrorArea.Top,
						minRight = mirrorArea.Right, maxRight = mirrorArea.Left;
					bool result = false;
					foreach (var item in Items.Values)
					{
						int itemX = item.X, itemY = item.Y;
						if (itemX >= mirrorArea.Left && itemX <= mirrorArea.Right &&
							itemY >= mirrorArea.Top && itemY <= mirrorArea.Bottom)

						{
							if (itemX < minRight)
							{
								minRight = itemX;
							}

							if (itemX > maxRight)
							{
								maxRight = itemX;
							}

							if (itemY < minTop)
							{
								minTop = itemY;
							}

							if (itemY > maxTop)
							{
								maxTop = itemY;
							}

							result = true;
						}
					}

					if (!result)
					{
						// No shot falls inside the allowed area, so the result shrinks to the
						// single cell (1, 1).
						my.Left = 1;
						my.Right = 1;
						my.Top = 1;
						my.Bottom = 1;
					}
					else
					{
						my.Left = minRight;
						my.Right = maxRight;
						my.Top = minTop;
						my.Bottom = maxTop;
					}

					return my;
				}

				// Vertical keeps the cursor column and narrows the rows to those holding a shot in
				// that column.
				if (grid == ConfigMapGrid.Vertical)
				{
					var my = DataArea;
					var mirrorArea = AllowedDataArea;

					int minY = mirrorArea.Bottom, maxY = mirrorArea.Top;
					bool result = false;
					// Only rows that are both inside the data box and allowed are scanned.
					// Example: data rows 2..40 with 30 allowed rows scans 2..30.
					var bottom = Math.Min(my.Bottom, mirrorArea.Bottom);
					var top = Math.Max(my.Top, mirrorArea.Top);
					for (int iY = top; iY <= bottom; ++iY)
					{
						if (HasItem(CursorX, iY))
						{
							if (iY < minY)
							{
								minY = iY;
							}

							if (iY > maxY)
							{
								maxY = iY;
							}

							result = true;
						}
					}

					if (result)
					{
						my.Top = minY;
						my.Bottom = maxY;
					}
					else
					{
						// If the column has no shots, the result is collapsed onto the first
						// allowed row.
						my.Top = mirrorArea.Top;
						my.Bottom = mirrorArea.Top;
					}
					
					my.Left = my.Right = CursorX;
					return my;
				}

				// Horizontal mirrors Vertical: it keeps the cursor row and narrows the columns to
				// occupied cells.
				if (grid == ConfigMapGrid.Horizontal)
				{
					var my = DataArea;
					var mirrorArea = AllowedDataArea;
					int minX = mirrorArea.Right, maxX = mirrorArea.Left;
					bool result = false;
					var right = Math.Min(my.Right, mirrorArea.Right);
					var left = Math.Max(my.Left, mirrorArea.Left);
					for (int iX = left; iX <= right; ++iX)
					{
						if (HasItem(iX, CursorY))
						{
							if (iX < minX)
							{
								minX = iX;
							}

							if (iX > maxX)
							{
								maxX = iX;
							}

							result = true;
						}
					}
					if (result)
					{
						my.Left = minX;
						my.Right = maxX;
					}
					else
					{
						my.Left = mirrorArea.Left;
						my.Right = mirrorArea.Left;
					}

					my.Top = my.Bottom = CursorY;
					return my;
				}

				// Any other grid type selects only the cursor cell.
				return new Rect(CursorX, CursorY, CursorX, CursorY);
			}
		}


		public MapShot GetItem(int x, int y)
		{
			// Returns null for an empty cell instead of throwing as the indexer would.
			return Items.TryGetValue((x, y), out var shot) ? shot : null;
		}

		/// <summary>
		/// Получить элемент и данные его
		/// </summary>
		/// <param name="x">Координата x цели</param>
		/// <param name="y">Координата y цели</param>
		/// <param name="measureData">Результат измерения скоростей</param>
		/// <param name="rawData">Результат всех измерений</param>
		/// <returns></returns>
		public MapShot GetItem(int x, int y, out float[] measureData, out float[] rawData)
		{
			measureData = null;
			rawData = null;
			var item = GetItem(x, y);
			if (item == null)
			{
				return null;
			}

			LoadDataFromFile(x, y, out measureData, out rawData);
			// Returns null when either file is missing, even though the cell is occupied. A
			// non-null result therefore guarantees that both arrays were loaded.
			return rawData == null || measureData == null ? null : item;
		}

		/// <summary>
		/// Получить элемент и данные его
		/// </summary>
		/// <param name="x">Координата x цели</param>
		/// <param name="y">Координата y цели</param>
		/// <param name="reconstructedData">Данные</param>
		/// <returns></returns>
		public MapShot GetItem(int x, int y, out float[] reconstructedData)
		{
			reconstructedData = null;
			var item = GetItem(x, y);
			if (item == null)
			{
				return null;
			}

			LoadDataFromFile(x, y, out reconstructedData);
			// Same rule as above. Because LoadDataFromFile skips the read when reconstructed data
			// saving is off, this always returns null while the setting is off.
			return reconstructedData == null ? null : item;
		}

		/// <summary>
		/// Проверить есть ли одна или несколько целей по указанным координатам
		/// </summary>
		/// <param name="x">X</param>
		/// <param name="y">Y</param>
		/// <returns></returns>
		public bool HasItem(int x, int y)
		{
			return Items.ContainsKey((x, y));
		}

		/// <summary>
		/// Добавить элемент
		/// </summary>
		/// <param name="shot">Элемент</param>
		public void AddItem(MapShot shot)
		{
			// Checked before insertion, so that the first shot replaces the (1,1,1,1) placeholder
			// instead of being merged with it.
			bool first = Items.Count <= 0;
			if (HasItem(shot.X, shot.Y))
			{
				// A shot at an occupied cell replaces the old one without error.
				Items[(shot.X, shot.Y)] = shot;
			}
			else
			{
				Items.Add((shot.X, shot.Y), shot);
			}

			if (first)
			{
				_dataRect[0] = int.MaxValue;
				_dataRect[1] = int.MaxValue;
				_dataRect[2] = int.MinValue;
				_dataRect[3] = int.MinValue;
			}

			// Grows the box only. Replacing or removing a shot never shrinks it here, which is why
			// removals call the parameterless CalcArea.
			CalcArea(shot);
		}

		/// <summary>
		/// Сохранить элемент
		/// </summary>
		/// <param name="shot">Элемент</param>
		/// <param name="measureData">Результат измерения скоростей</param>
		/// <param name="rawData">Результат всех измерений</param>
		/// <param name="reconstructedData">Результат обработки</param>
		public void SaveItem(MapShot shot, float[] measureData, float[] rawData, float[] reconstructedData)
		{
			// SaveConfig creates the map folder if it is missing, so the item subfolder below
			// always has a parent.
			SaveConfig();

			var itemPath = Path.Combine(FilePath, shot.FolderName);
			if (!Directory.Exists(itemPath))
			{
				Directory.CreateDirectory(itemPath);
			}

			if (rawData != null)
			{
				using var fileStream = new FileStream(Path.Combine(itemPath, "raw_data.bin"), FileMode.Create, FileAccess.Write);
				using var writer = new BinaryWriter(fileStream);
				// Raw and velocity arrays use RawDataToBytes, and the loaders read them back with
				// BytesToRawData. The reconstruction file uses the DataToBytes and BytesToData
				// pair instead, and the pairs must match.
				writer.Write(MeasureBscan.RawDataToBytes(rawData));
			}

			if (measureData != null)
			{
				using var fileStream = new FileStream(Path.Combine(itemPath, "vel_data.bin"), FileMode.Create, FileAccess.Write);
				using var writer = new BinaryWriter(fileStream);
				writer.Write(MeasureBscan.RawDataToBytes(measureData));
			}

			// The reconstructed volume is written only when the app setting allows it, and the
			// loaders check the same setting.
			if (AppSettings.SaveReconstructedData && reconstructedData != null)
			{
				using var fileStream = new FileStream(Path.Combine(itemPath, "saft_data.bin"), FileMode.Create, FileAccess.Write);
				using var writer = new BinaryWriter(fileStream);
				writer.Write(MeasureBscan.DataToBytes(reconstructedData));
			}
		}

		/// <summary>
		/// Сохранить элемент
		/// </summary>
		/// <param name="shot">Элемент</param>
		/// <param name="reconstructedData">Результат обработки</param>
		public void SaveItem(MapShot shot, float[] reconstructedData)
		{
			SaveConfig();
			var itemPath = Path.Combine(FilePath, shot.FolderName);
			// Unlike the full overload, this one does not create the item folder. It only adds
			// reconstruction data next to a shot that was already saved.
			if (!Directory.Exists(itemPath))
			{
				return;
			}
			
			if (AppSettings.SaveReconstructedData && reconstructedData != null)
			{
				using var fileStream = new FileStream(Path.Combine(itemPath, "saft_data.bin"), FileMode.Create, FileAccess.Write);
				using var writer = new BinaryWriter(fileStream);
				writer.Write(MeasureBscan.DataToBytes(reconstructedData));
			}
		}

		/// <summary>
		/// Удалить элемент
		/// </summary>
		/// <param name="shot">Элемент</param>
		public void DeleteItem(MapShot shot)
		{
			DeleteItem(shot.X, shot.Y);
		}

		/// <summary>
		/// Удалить элемент
		/// </summary>
		/// <param name="x">Палочка (серая точка) X по размеру прозвучки [1; 99]</param>
		/// <param name="y">Палочка (серая точка) Y по размеру продольных проходов [1; 99]</param>
		public void DeleteItem(int x, int y)
		{
			if (!HasItem(x, y))
			{
				return;
			}

			// The folder name is read before removal, because the shot is no longer reachable
			// afterwards.
			var fileName = Items[(x, y)].FolderName;
			Items.Remove((x, y));

			// A full recompute is needed because the removed shot may have defined an edge of the
			// box.
			CalcArea();

			if (!Directory.Exists(FilePath))
			{
				return;
			}

			SaveConfig();

			// An emptied temporary map leaves no folder at all, while a named map keeps its folder
			// and config and loses only this shot's subfolder.
			if (Items.Count <= 0 && IsDefault)
			{
				Directory.Delete(FilePath, true);
			}
			else
			{
				var itemPath = Path.Combine(FilePath, fileName);
				if (Directory.Exists(itemPath))
				{
					Directory.Delete(itemPath, true);
				}
			}
		}

		public void DeleteItems()
		{
			Items.Clear();
			CalcArea();

			if (!Directory.Exists(FilePath))
			{
				return;
			}

			if (IsDefault)
			{
				Directory.Delete(FilePath, true);
			}
			else
			{
				// Only top-level folders whose names contain an underscore are removed.
				// config.json and params.txt stay and are rewritten with the now empty item list.
				var files = Directory.GetDirectories(FilePath, "*_*", SearchOption.TopDirectoryOnly);
				foreach (var file in files)
				{
					Directory.Delete(file, true);
				}

				SaveConfig();
			}
		}

		/// <summary>
		/// Проверить есть ли в области элементы
		/// </summary>
		/// <param name="area">Область</param>
		/// <returns>True - если в полученной области есть элементы</returns>
		public bool HasItemsInArea(Rect area)
		{
			if (Items.Count <= 0)
			{
				return false;
			}

			// Bounds are inclusive, and every cell is probed. An area with Left > Right or Top >
			// Bottom checks nothing and returns false.
			for (var y = area.Top; y <= area.Bottom; ++y)
			{
				for (var x = area.Left; x <= area.Right; ++x)
				{
					if (HasItem(x, y))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Рассчитать занимаемую картой область (как мин огибающий прямоугольник)
		/// </summary>
		public void CalcArea()
		{
			if (Items.Count <= 0)
			{
				_dataRect[0] = 1;
				_dataRect[1] = 1;
				_dataRect[2] = 1;
				_dataRect[3] = 1;
				return;
			}

			// Starting from the extreme values lets the first shot set all four bounds.
			_dataRect[0] = int.MaxValue;
			_dataRect[1] = int.MaxValue;
			_dataRect[2] = int.MinValue;
			_dataRect[3] = int.MinValue;

			foreach (var item in Items)
			{
				CalcArea(item.Value);
			}
		}

		protected void CalcArea(MapShot shot)
		{
			// _dataRect holds left, top, right and bottom in the order DataArea passes them to
			// Rect.
			if (shot.X < _dataRect[0])
			{
				_dataRect[0] = shot.X;
			}

			if (shot.X > _dataRect[2])
			{
				_dataRect[2] = shot.X;
			}

			if (shot.Y < _dataRect[1])
			{
				_dataRect[1] = shot.Y;
			}

			if (shot.Y > _dataRect[3])
			{
				_dataRect[3] = shot.Y;
			}
		}

		public void CopyData(ref float[] measureData, ref float[] rawData, ref float[] reconstructedData)
		{
			if (RawData != null)
			{
				rawData = new float[RawData.Length];
				// BlockCopy counts bytes, hence Length * 4 for float. A target is replaced by a
				// new array only when the source exists; otherwise the caller's array is left as
				// it was.
				Buffer.BlockCopy(RawData, 0, rawData, 0, RawData.Length * 4);
			}

			if (MeasureData != null)
			{
				measureData = new float[MeasureData.Length];
				Buffer.BlockCopy(MeasureData, 0, measureData, 0, MeasureData.Length * 4);
			}

			if (ReconstructedData != null)
			{
				reconstructedData = new float[ReconstructedData.Length];
				Buffer.BlockCopy(ReconstructedData, 0, reconstructedData, 0, ReconstructedData.Length * 4);
			}
		}

		public void CopyProperties(MeasureMap map)
		{
			// Only public properties marked DataMember are copied, so runtime data, Strobes and
			// the cursor are not.
			foreach (var propertyInfo in typeof(MeasureMap).GetProperties()
				.Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false)))
			{
				if (propertyInfo.Name == nameof(Config))
				{
					foreach (var configPropertyInfo in typeof(MapConfig).GetProperties()
						.Where(prop => prop.IsDefined(typeof(DataMemberAttribute), false))
					)
					{
						if (configPropertyInfo.CanWrite)
						{
							// Config is filled field by field instead of replaced, so any code
							// holding this map's Config object sees the loaded values.
							configPropertyInfo.SetValue(Config, configPropertyInfo.GetValue(map.Config));
						}
					}

					continue;
				}

				if (propertyInfo.CanWrite)
				{
					// Values are assigned, not cloned, so a reference-typed property that gets
					// written is shared with the source map.
					propertyInfo.SetValue(this, propertyInfo.GetValue(map));
				}
			}
		}

		public Vector3 AreaSizeInPx(Rect area)
		{
			// Example: an area from column 2 to column 5 has Width() 3, so with StepXPixels 20 the
			// width is 60 + ImageWidth. A single cell gives just ImageWidth.
			var w = (int) (area.Width() * Config.StepXPixels) + SaftConfig.ImageWidth;
			var h = SaftConfig.ImageHeight;
			var d = (int) (area.Height() * Config.StepYPixels) + Config.SliceCount;

			return new Vector3(w, h, d);
		}

		public Vector3 AreaSizeInMm(Rect area)
		{
			float w = area.Width() * Config.StepX + Config.SaftArea.Width();
			float h = Config.SaftArea.Height();
			// Depth gets no extra when SliceCount is 1 and a fixed 100 otherwise, added to the row
			// span times StepY.
			float d = area.Height() * Config.StepY + (Config.SliceCount == 1 ? 0f : 100f);

			return new Vector3(w, h, d);
		}

		public void Reset()
		{
			// MakeDefault clears Name, so after a reset FilePath points at the temporary folder.
			MakeDefault();

			CursorX = 1;
			CursorY = 1;

			Config.Reset();
		}

		public void Delete()
		{
			// The folder is removed before MakeDefault, while Name still points FilePath at this
			// map's folder.
			if (Directory.Exists(FilePath))
			{
				Directory.Delete(FilePath, true);
			}

			MakeDefault();
		}

		/// <summary>
		/// Удалить файлы карты, очистить состояние
		/// </summary>
		public void Clear()
		{
			// Delete runs first because Reset clears Name, and FilePath would then point at the
			// temporary folder.
			Delete();
			Reset();
		}

		public void Save(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			FileHelper.CreateMapFolder();
			// Rename moves the current folder, usually the temporary one, under the new name.
			// SaveConfig then writes the config into it.
			Rename(name);
			SaveConfig();
		}

		public void SaveConfig()
		{
			if (!Directory.Exists(FilePath))
			{
				FileHelper.CreateMapFolder();
				Directory.CreateDirectory(FilePath);
			}

			// FileMode.Create truncates, so each call fully replaces both the JSON config, which
			// includes every item, and the readable export.
			using var fileStream = new FileStream(Path.Combine(FilePath, CONFIG_FILE), FileMode.Create, FileAccess.Write);
			using var writer = new StreamWriter(fileStream);
			writer.Write(Serialize(this));

			using var fileStream_ = new FileStream(Path.Combine(FilePath, EXPORT_PARAMS_FILE), FileMode.Create, FileAccess.Write);
			using var writer_ = new StreamWriter(fileStream_);
			writer_.Write(SerializeToHumanFormat(this));
		}

		public void Rename(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			// Renaming to the current name would delete the map's own folder below, so it returns
			// early.
			if (name == Name)
			{
				return;
			}

			FileHelper.CreateMapFolder();

			// Both paths come from FilePath, so they are taken on either side of the Name change.
			var oldPath = FilePath;
			Name = name;
			var newPath = FilePath;

			// An existing map with the target name is overwritten, because Directory.Move fails
			// when the destination exists.
			if (Directory.Exists(newPath))
			{
				Directory.Delete(newPath, true);
			}

			if (Directory.Exists(oldPath))
			{
				Directory.Move(oldPath, newPath);
			}
		}

		/// <summary>
		///  Загрузить карту двигателя
		/// </summary>
		/// <param name="name">Имя карты</param>
		/// <returns>True - если карта загружена</returns>
		public bool Load(string name = null)
		{
			// Every load starts from a cleared state, so a failed load leaves an empty temporary
			// map.
			MakeDefault();
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			FileHelper.CreateMapFolder();
			Name = name;
			if (!Directory.Exists(FilePath))
			{
				// Name goes back to null so that the map stays a temporary one when there is no
				// such folder.
				Name = null;
				return false;
			}

			try
			{
				// Only a missing config file is caught here. Parse errors from Deserialize reach
				// the caller.
				var map = Deserialize(File.ReadAllText(Path.Combine(FilePath, CONFIG_FILE)));
				CopyProperties(map);
			}
			catch (FileNotFoundException exception)
			{
				Log.Error(exception.Message);
				return false;
			}

			// Data is loaded for the current cursor cell. The cursor is not part of the saved
			// properties, so it keeps its value from before the load.
			LoadDataFromFile(CursorX, CursorY, out var measureData, out var rawData, out var reconstructed);
			this.MeasureData = measureData;
			RawData = rawData;

			ReconstructedData = reconstructed;
			// Deserialized items bypass AddItem, so the bounding box must be rebuilt from them.
			CalcArea();
			return true;
		}

		/// <summary>
		///  Загрузить карту двигателя с очисткой старого состояния
		/// </summary>
		/// <param name="name">Имя карты</param>
		public void LoadWithClear(string name = null)
		{
			if (Items.Count > 0)
			{
				// The cursor moves to the first enumerated shot so that the following Load reads
				// data for that cell. DeleteItems then removes the current map's shot folders from
				// disk.
				var first = Items.Values.First();
				CursorX = first.X;
				CursorY = first.Y;
				DeleteItems();
			}

			Load(name);
		}

		public void LoadDataFromFile(int x, int y, out float[] measureData, out float[] rawData)
		{
			measureData = null;
			rawData = null;
			var item = GetItem(x, y);
			if (item == null)
			{
				return;
			}

			var itemPath = Path.Combine(FilePath, item.FolderName);
			// If the map folder or the shot's folder is missing, both outputs stay null. A single
			// missing file only nulls its own output, through the loaders' catch.
			if (!Directory.Exists(FilePath) || !Directory.Exists(itemPath))
			{
				return;
			}

			rawData = LoadRawData(itemPath);
			measureData = LoadMeasureData(itemPath);
		}

		public void LoadDataFromFile(int x, int y, out float[] reconstructedData)
		{
			reconstructedData = null;

			// With saving of reconstructed data off, no file is read, even if one exists from
			// before.
			if (!AppSettings.SaveReconstructedData)
			{
				return;
			}

			var item = GetItem(x, y);
			if (item == null)
			{
				return;
			}

			var itemPath = Path.Combine(FilePath, item.FolderName);
			if (!Directory.Exists(FilePath) || !Directory.Exists(itemPath))
			{
				return;
			}

			reconstructedData = LoadReconstructedData(itemPath);
		}

		protected void LoadDataFromFile(int x, int y, out float[] measureData, out float[] rawData, out float[] reconstructedData)
		{
			measureData = null;
			rawData = null;
			reconstructedData = null;

			var item = GetItem(x, y);
			if (item == null)
			{
				return;
			}

			var itemPath = Path.Combine(FilePath, item.FolderName);
			if (!Directory.Exists(FilePath) || !Directory.Exists(itemPath))
			{
				return;
			}

			// Raw and velocity data are always attempted, and reconstruction only when the setting
			// allows it.
			rawData = LoadRawData(itemPath);
			measureData = LoadMeasureData(itemPath);

			if (!AppSettings.SaveReconstructedData)
			{
				return;
			}

			reconstructedData = LoadReconstructedData(itemPath);
		}

		protected void MakeDefault()
		{
			// Name is cleared first, so FilePath resolves to the temporary folder from here on.
			Name = null;

			RawData = null;
			ReconstructedData = null;
			_dataRect[0] = 1;
			_dataRect[1] = 1;
			_dataRect[2] = 1;
			_dataRect[3] = 1;

			Strobes.Clear();
			Items.Clear();
		}

		private static float[] LoadRawData(string path)
		{
			try
			{
				// Only FileNotFoundException is caught and logged, giving null. Other I/O or
				// conversion errors propagate.
				var buffer = File.ReadAllBytes(Path.Combine(path, "raw_data.bin"));
				return MeasureBscan.BytesToRawData(buffer);
			}
			catch (FileNotFoundException exception)
			{
				Log.Error(exception.Message);
			}
			return null;
		}

		private static float[] LoadMeasureData(string path)
		{
			try
			{
				var buffer = File.ReadAllBytes(Path.Combine(path, "vel_data.bin"));
				return MeasureBscan.BytesToRawData(buffer);
			}
			catch (FileNotFoundException exception)
			{
				Log.Error(exception.Message);
			}
			return null;
		}

		private static float[] LoadReconstructedData(string path)
		{
			try
			{
				var buffer = File.ReadAllBytes(Path.Combine(path, "saft_data.bin"));
				// The reconstruction file is decoded with BytesToData, matching DataToBytes in
				// SaveItem.
				return MeasureBscan.BytesToData(buffer);
			}
			catch (FileNotFoundException exception)
			{
				Log.Error(exception.Message);
			}
			return null;
		}

		public static bool CheckDefault()
		{
			return Directory.Exists(DEFAULT_PATH);
		}

		public static void DeleteDefault()
		{
			Directory.Delete(DEFAULT_PATH, true);
		}

		/// <summary>
		/// Сохранить/заменить карту, очистить дефлотную
		/// </summary>
		/// <param name="name">Имя карты</param>
		public static void SaveDefault(string name)
		{
			// Any existing map with this name is replaced by the temporary workspace, which then
			// no longer exists under DEFAULT_PATH.
			var path = FileHelper.GetMapPath(name);
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}

			Directory.Move(DEFAULT_PATH, path);
		}

		public static MeasureMap LoadDefault()
		{
			try
			{
				// A missing config gives null silently. Any other failure, such as bad JSON,
				// deletes the whole temporary folder before returning null.
				var mapConfig = File.ReadAllText(Path.Combine(DEFAULT_PATH, CONFIG_FILE));
				return Deserialize(mapConfig);
			}
			catch (FileNotFoundException)
			{
			}
			catch (Exception)
			{
				DeleteDefault();
			}

			return null;
		}

		public static void DeleteByName(string name)
		{
			// Loading sets the Name, so Delete removes that map's folder. If the name does not
			// exist, nothing is deleted.
			var map = new MeasureMap();
			map.Load(name);
			if (!map.IsDefault)
			{
				map.Delete();
			}
		}

		public static MeasureMap Deserialize(string json)
		{
			var jObject = JObject.Parse(json);
			// The JSON is first parsed with JObject, so malformed text fails here with a
			// Newtonsoft exception before the typed deserialization below.
			var versionToken = jObject["config"]["version"];
			if (versionToken != null && versionToken.Type == JTokenType.String)
			{
				versionToken.Value<string>();
			}

			return CoreLibrary.Utils.JsonSerializer.Deserialize<MeasureMap>(json);
		}

		public static string Serialize(MeasureMap data, bool pretty = false)
		{
			return CoreLibrary.Utils.JsonSerializer.Serialize(data, pretty);
		}

		public static string SerializeToHumanFormat(MeasureMap data)
		{
			// Produces one "key : value" line per setting, then two lines per shot, for example
			// "(3,5) computed delay [smp] : 12". Lines are joined with CRLF.
			var lines = new List<string> { $"version : {data.Config.HumanVersion}" };
			lines.AddRange(BscanConfig.ToHumanLines(data.Config));
			lines.Add($"origin x [mm] : {MathHelper.FormatNumber(data.Config.OriginX, 0)}");
			lines.Add($"origin y [mm] : {MathHelper.FormatNumber(data.Config.OriginY, 0)}");
			lines.Add($"step x [mm] : {MathHelper.FormatNumber(data.Config.StepX, 0)}");
			lines.Add($"step y [mm] : {MathHelper.FormatNumber(data.Config.StepY, 0)}");

			foreach (var mapShot in data.Items.Values)
			{
				lines.Add($"({mapShot.X},{mapShot.Y}) computed velocity [m/s] : {mapShot.Velocity}");
				lines.Add($"({mapShot.X},{mapShot.Y}) computed delay [smp] : {mapShot.Delay}");
			}

			return string.Join("\r\n", lines);
		}

		/// <summary>
		/// JSON object keys must be strings, so each (x, y) key is written as a property name such
		/// as "[3,5]" and parsed back on read.
		/// </summary>
		private class TupleDictionaryConverter : JsonConverter
		{
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}

				var result = new Dictionary<(int,int),MapShot>();
				while (reader.Read())
				{
					// The nested shot objects are consumed fully by serializer.Deserialize, so the
					// first EndObject seen here closes the dictionary itself.
					if (reader.TokenType == JsonToken.EndObject)
					{
						break;
					}

					if (reader.TokenType != JsonToken.PropertyName)
					{
						continue;
					}

					var val = reader.Value.ToString();
					// Property names without brackets are skipped, along with the values that
					// follow them.
					if (!val.Contains('[') || !val.Contains(']'))
					{
						continue;
					}

					// "[3,5]" becomes ["3", "5"], and the first and last parts give the key (3,
					// 5). int.Parse throws on non-numeric parts.
					var splitting = val.Trim('[').Trim(']').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
					{
						continue;
					}

					var value = serializer.Deserialize<MapShot>(reader);
					// Dictionary.Add throws on a duplicate key, so JSON that repeats a cell fails
					// instead of overwriting.
					result.Add((int.Parse(splitting.First()), int.Parse(splitting.Last())), value);
				}

				return result;
			}

			public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
			{
				// Any value that is not the expected dictionary type is written as JSON null,
				// which ReadJson reads back as null.
				if (!(value is Dictionary<(int, int), MapShot> dict))
				{
					writer.WriteNull();
					return;
				}

				writer.WriteStartObject();
				foreach (var pair in dict)
				{
					writer.WritePropertyName($"[{pair.Key.Item1},{pair.Key.Item2}]");
					serializer.Serialize(writer, pair.Value);
				}

				writer.WriteEndObject();
			}

			public override bool CanConvert(Type objectType)
			{
				return typeof(Dictionary<(int, int), MapShot>) == objectType;
			}
		}
	}

	/// <summary>
	/// A rectangular gate from (X0, Y0) to (X1, Y1) with the amplitude point found in it. All
	/// members serialize through DataMember.
	/// </summary>
	[DataContract]
	public class Strobe2D
	{
		[DataMember]
		public double X0 { get; set; }

		[DataMember]
		public double Y0 { get; set; }
		
		[DataMember]
		public double X1 { get; set; }
		
		[DataMember]
		public double Y1 { get; set; }

		[DataMember]
		public Amplitude2D Amplitude { get; set; }
	}

	/// <summary>
	/// An amplitude value and the 2D position where it occurs.
	/// </summary>
	[DataContract]
	public class Amplitude2D
	{
		[DataMember]
		public double Value { get; set; }

		[DataMember]
		public double X { get; set; }

		[DataMember]
		public double Y { get; set; }
	}

	/// <summary>
	/// A one-dimensional gate from X0 to X1 at level Y. Selected carries no DataMember, so it is
	/// not serialized.
	/// </summary>
	[DataContract]
	public class Strobe1D
	{
		[DataMember]
		public float X0 { get; set; }
		
		[DataMember]
		public float X1 { get; set; }
		
		[DataMember]
		public float Y { get; set; }

		[DataMember]
		public Amplitude1D Amplitude { get; set; }

		public bool Selected { get; set; }
	}

	/// <summary>
	/// An amplitude value and its position along one axis.
	/// </summary>
	[DataContract]
	public class Amplitude1D
	{
		[DataMember]
		public float Value { get; set; }

		[DataMember]
		public float X { get; set; }
	}

	public struct MeasureData
	{
		public int Speed { get; }

		public int Delay { get; }

		public MeasureData(float[] data)
		{
			// A null or one-element array is replaced by zeros, so Speed and Delay become 0
			// instead of throwing.
			if (data == null || data.Length < 2)
			{
				data = new float[2];
			}

			// Both values are rounded, not truncated. Example: {1480.6, 12.4} gives Speed 1481 and
			// Delay 12. Values past index 1 are ignored.
			Speed = (int) Math.Round(data[0]);
			Delay = (int) Math.Round(data[1]);
		}
	}
}
