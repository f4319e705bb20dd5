using System;
using System.Timers;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Jalbetor.Classes;
using Jalbetor.UI.Controls;
using Jalbetor.UI.Plots;
using Jalbetor.Utils;

namespace Jalbetor.UI.Sidebars
{
    /// <summary>
    /// Сайдбар карты измерений
    /// </summary>
    public class MapSidebar : ASidebar
    {
        /// <summary>
        /// Задержка обновления значений таблицы
        /// </summary>
        protected const int CURSOR_DELAY = 100;

        private MapView _map;
        
        private TextView _stepHeaderLabel;
        private TextView _coordHeaderLabel;
        private TextView _cursorXLabel;
        private TextView _cursorYLabel;
        private TextView _stepXLabel;
        private TextView _stepYLabel;
        private TextView _coordXLabel;
        private TextView _coordYLabel;
        private ImageView _dirNoIcon;
        private ImageView _dirXIcon;
        private ImageView _dirYIcon;

        private readonly Timer _cursorTimer;

        public MapSidebar(Context context) : base(context)
        {
            // cursor timer
            _cursorTimer = new Timer(CURSOR_DELAY) {AutoReset = false};
            _cursorTimer.Elapsed += CursorTimerOnElapsed;
            
            InitLayout();
            InitParams();
        }

        /// <summary>
        /// Инициализация визуальной составляющей виджета
        /// </summary>
        private void InitLayout()
        {
            Inflate(Context, Resource.Layout.map_sidebar, this);
            // map
            _map = FindViewById<MapView>(Resource.Id.map_widget);
            // shot direction
            _dirNoIcon = FindViewById<ImageView>(Resource.Id.dir_no_icon);
            _dirXIcon = FindViewById<ImageView>(Resource.Id.dir_x_icon);
            _dirYIcon = FindViewById<ImageView>(Resource.Id.dir_y_icon);
            // header
            _stepHeaderLabel = FindViewById<TextView>(Resource.Id.step_header_label);
            _coordHeaderLabel = FindViewById<TextView>(Resource.Id.coord_header_label);
            // grid
            _cursorXLabel = FindViewById<TextView>(Resource.Id.cursor_x_label);
            _cursorYLabel = FindViewById<TextView>(Resource.Id.cursor_y_label);
            // steps
            _stepXLabel = FindViewById<TextView>(Resource.Id.step_x_label);
            _stepYLabel = FindViewById<TextView>(Resource.Id.step_y_label);
            // coords
            _coordXLabel = FindViewById<TextView>(Resource.Id.coord_x_label);
            _coordYLabel = FindViewById<TextView>(Resource.Id.coord_y_label);
            // delete
            var deleteBtn = FindViewById<SingleIconButton>(Resource.Id.delete_btn);
            deleteBtn.Click += DeleteBtnOnClick;
            // move
            var leftBtn = FindViewById<SingleIconButton>(Resource.Id.btn_move_left);
            var rightBtn = FindViewById<SingleIconButton>(Resource.Id.btn_move_right);
            var downBtn = FindViewById<SingleIconButton>(Resource.Id.btn_move_down);
            var upBtn = FindViewById<SingleIconButton>(Resource.Id.btn_move_up);
            leftBtn.Click += LeftBtnOnClick;
            rightBtn.Click += RightBtnOnClick;
            downBtn.Click += DownBtnOnClick;
            upBtn.Click += UpBtnOnClick;
        }
        
        private void InitParams()
        {
            var conf = MainApplication.CurrentMap.Config;
            // The map view is set up before the direction, units and cursor handler are applied,
            // because those read and draw through it.
            _map.OnCreate();
            OnDirectionChanged(conf.ShotDirection);
            OnMeasureUnitChanged(CoreLibrary.AppSettings.Unit);
            _map.CursorChanged += MapOnCursorChanged;
        }

        public override void OnActivityResume()
        {
            var map = MainApplication.CurrentMap;
            _map.LoadItems(map);
            _map.Refresh();
        }

        public override void OnMeasureUnitChanged(CoreLibrary.MeasureUnit unit)
        {
            var sizeUnit = Context.GetText(Resource.String.mm_unit);
            if (unit == CoreLibrary.MeasureUnit.Inch)
                sizeUnit = Context.GetText(Resource.String.in_unit);
            // labels
            _stepHeaderLabel.Text = string.Format(Context.GetText(Resource.String.step_format), sizeUnit);
            _coordHeaderLabel.Text = string.Format(Context.GetText(Resource.String.position_format), sizeUnit);
            // Readouts are rebuilt here too, because the step and position values are formatted in
            // the chosen unit.
            UpdateTablo(unit);
        }

        public override void OnMapChanged()
        {
            var map = MainApplication.CurrentMap;
            OnStepsChanged();
            _map.LoadItems(map);
            _map.Refresh();
        }

        /// <summary>
        /// Реакция на изменение конфигурации оборудования
        /// (в отдельных методах измерений нужна перезагрузка)
        /// </summary>
        public void OnHardwareParamChanged()
        {
            // Hardware changes clear the map only while Map mode is active; in other modes the map
            // is left as it is.
            if (AppSettings.Mode != ModeOption.Map) return;
            // clear map
            _map.ClearItems();
            // refresh
            _map.Refresh();
        }

        /// <summary>
        /// Реакция на изменение метода измерений
        /// </summary>
        /// <param name="mode">Метод измерений</param>
        public void OnMeasurementModeChanged(Jalbetor.Ogl.Compute.ConfigMeasurementMode mode)
        {
            OnHardwareParamChanged();
        }
        
        /// <summary>
        /// Реакция на изменение направления измерений
        /// </summary>
        /// <param name="value">Направление</param>
        public void OnDirectionChanged(ConfigMapDirection value)
        {
            // Up and Down use the Y icon; Left and Right use the X icon; None shows only the
            // neutral icon. Exactly one of the three icons is visible afterwards.
            var verDir = value == ConfigMapDirection.Down || value == ConfigMapDirection.Up;
            // update dir widget
            if (value == ConfigMapDirection.None)
            {
                _dirNoIcon.Visibility = Android.Views.ViewStates.Visible; // display NoIcon
                _dirXIcon.Visibility = Android.Views.ViewStates.Gone;
                _dirYIcon.Visibility = Android.Views.ViewStates.Gone;
            }
            else if (verDir)
            {
                _dirNoIcon.Visibility = Android.Views.ViewStates.Gone;
                _dirXIcon.Visibility = Android.Views.ViewStates.Gone; // display Ydir Icon
                _dirYIcon.Visibility = Android.Views.ViewStates.Visible;
                _dirYIcon.SetImageResource(GetDirIcon(value));
            }
            else
            {
                _dirNoIcon.Visibility = Android.Views.ViewStates.Gone;
                _dirYIcon.Visibility = Android.Views.ViewStates.Gone; // display Xdir Icon
                _dirXIcon.Visibility = Android.Views.ViewStates.Visible;
                _dirXIcon.SetImageResource(GetDirIcon(value));
            }
        }

        public void OnGridChanged(ConfigMapGrid value)
        {
            OnDirectionChanged(MainApplication.CurrentMap.Config.ShotDirection);
            _map.Refresh();
        }

        /// <summary>
        /// Реакция на изменение шага карты
        /// </summary>
        public void OnStepsChanged()
        {
            UpdateTablo(CoreLibrary.AppSettings.Unit);
        }
        
        /// <summary>
        /// Реакция на изменение размеров
        /// </summary>
        public void OnSizesChanged()
        {
            _map.Refresh();
        }
        
        /// <summary>
        /// Удалить shot из карты
        /// </summary>
        /// <param name="item">shot</param>
        public void OnItemDeleted(MapShot item)
        {
            _map.RemoveItem(item);
            _map.Refresh();
        }
        
        /// <summary>
        /// Удалить все shot'ы
        /// </summary>
        public void OnItemsDeleted()
        {
            _map.ClearItems();
            _map.Refresh();
        }
        
        /// <summary>
        /// Добавить новый shot в карту (либо заменить позицию)
        /// </summary>
        /// <param name="shot">shot</param>
        /// <param name="overrideShot">
        /// Заменить текущий
        /// (нужно для изменения координат тачскрином)
        /// </param>
        public void AddItem(MapShot shot, bool overrideShot = false)
        {
            if (!overrideShot)
            {
                _map.AddItem(shot);
            }
            else
            {
                // On override the whole current map is reloaded instead of adding one shot, so a
                // shot moved with the touchscreen is not drawn twice at its old and new positions.
                _map.LoadItems(MainApplication.CurrentMap);
            }
            // refresh
            _map.Refresh();
        }
        
        /// <summary>
        /// Автоматически сдвигается курсоры
        /// </summary>
        public void AutoScroll()
        {
            UpdateTablo(CoreLibrary.AppSettings.Unit);
            // scroll to the cursor
            if (!_map.IsCursorsInArea)
                _map.MoveToCursors();
            // refresh
            _map.Refresh();
        }
        
        /// <summary>
        /// Обновить координаты курсоров на панели
        /// </summary>
        private void UpdateTablo(CoreLibrary.MeasureUnit unit)
        {
            // cursor coordinates
            var cx = _map.CursorX;
            var cy = _map.CursorY;
            var sizeX = MainApplication.CurrentMap.Config.StepX;
            var sizeY = MainApplication.CurrentMap.Config.StepY;
            // Cursor indices start at 1, so the first cell is at position 0: with StepX 5, cursor
            // 3 gives (3 - 1) * 5 = 10.
            var px = (cx - 1) * sizeX;
            var py = (cy - 1) * sizeY;
            // update values
            // grid
            _cursorXLabel.Text = cx.ToString();
            _cursorYLabel.Text = cy.ToString();
            // steps
            _stepXLabel.Text   = MathHelper.FormatMeasureValueAuto(sizeX, unit);
            _stepYLabel.Text   = MathHelper.FormatMeasureValueAuto(sizeY, unit);
            // coords
            _coordXLabel.Text  = MathHelper.FormatMeasureValueAuto(px, unit);
            _coordYLabel.Text  = MathHelper.FormatMeasureValueAuto(py, unit);
        }

        private static int GetDirIcon(ConfigMapDirection dir)
        {
            switch (dir)
            {
                case ConfigMapDirection.None:
                    return Resource.Drawable.ic_map_dir_none;
                case ConfigMapDirection.Left:
                    return Resource.Drawable.ic_map_dir_left;
                case ConfigMapDirection.Right:
                    return Resource.Drawable.ic_map_dir_right;
                case ConfigMapDirection.Up:
                    return Resource.Drawable.ic_map_dir_up;
                case ConfigMapDirection.Down:
                    return Resource.Drawable.ic_map_dir_down;
                default:
                    // Any direction outside the listed values gives -1, which does not refer to a
                    // drawable resource.
                    return -1;
            }
        }
        
        #region Callbacks
        private void CursorTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            ((Android.App.Activity)Activity).RunOnUiThread(() =>
            {
                // update cursor
                Activity.ConfigManager.OnMapCursorChanged();
            });
        }

        /// <summary>
        /// Реакция на изменения положения курсоров карты
        /// </summary>
        private void MapOnCursorChanged()
        {
            _cursorTimer.Stop();
            UpdateTablo(CoreLibrary.AppSettings.Unit);
            _cursorTimer.Start();
        }
        
        /// <summary>
        /// Реакция на нажатие кнопки удаления измерения
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void DeleteBtnOnClick(object sender, EventArgs e)
        {
            var map = MainApplication.CurrentMap;
            // Deleting does nothing when the cell under the cursor holds no measurement, so no
            // empty confirmation dialog is shown.
            if (!map.HasItem(map.CursorX, map.CursorY)) return;
            // create dialog
            var builder = new Alert.Builder(Context);
            builder
                .SetCancelable(true)
                .SetNegativeButton(Context.GetText(Resource.String.cancel), null)
                .SetText(Context.GetText(Resource.String.sure_to_delete))
                .SetPositiveButton(Context.GetText(Resource.String.delete_txt), d =>
                {
                    // handle item deleting
                    Activity.ConfigManager.OnMapItemDeleted();
                    // close dialog
                    d.Hide();
                });
            // show dialog
            builder.Create(false).Show();
        }
        
        /// <summary>
        /// Реакция на нажатие кнопки ВПРАВО
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void RightBtnOnClick(object sender, EventArgs e)
        {
            var conf = MainApplication.CurrentMap.Config;
            // On a Vertical grid, horizontal buttons move the area instead of the cursor; Up and
            // Down do the same for a Horizontal grid. ConfigManager hears about an area change
            // only when the area actually moved.
            var type = conf.GridType == ConfigMapGrid.Vertical ? MapActionType.Area : MapActionType.Cursor;
            // pan cursor to right
            _map.PanCursors_Auto(1, 0, type);
            // area type changed (check direction)
            if (type == MapActionType.Area && conf.GridType != ConfigMapGrid.Multi)
                Activity.ConfigManager.OnMapAreaChanged();
        }
        
        /// <summary>
        /// Реакция на нажатие кнопки ВЛЕВО
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void LeftBtnOnClick(object sender, EventArgs e)
        {
            var conf = MainApplication.CurrentMap.Config;
            var type = conf.GridType == ConfigMapGrid.Vertical ? MapActionType.Area : MapActionType.Cursor;
            // pan cursor to left
            _map.PanCursors_Auto(-1, 0, type); 
            // area type changed (check direction)
            if (type == MapActionType.Area && conf.GridType != ConfigMapGrid.Multi)
                Activity.ConfigManager.OnMapAreaChanged();
        }
        
        /// <summary>
        /// Реакция на нажатие кнопки ВВЕРХ
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void UpBtnOnClick(object sender, EventArgs e)
        {
            var conf = MainApplication.CurrentMap.Config;
            var type = conf.GridType == ConfigMapGrid.Horizontal ? MapActionType.Area : MapActionType.Cursor;
            // pan cursor to up
            _map.PanCursors_Auto(0, -1, type);
            // area type changed (check direction)
            if (type == MapActionType.Area && conf.GridType != ConfigMapGrid.Multi)
                Activity.ConfigManager.OnMapAreaChanged();
        }
        
        /// <summary>
        /// Реакция на нажатие кнопки ВНИЗ
        /// </summary>
        /// <param name="sender">Объект генерирующий событие</param>
        /// <param name="e">Аргументы события</param>
        private void DownBtnOnClick(object sender, EventArgs e)
        {
            var conf = MainApplication.CurrentMap.Config;
            var type = conf.GridType == ConfigMapGrid.Horizontal ? MapActionType.Area : MapActionType.Cursor;
            // pan cursor to down
            _map.PanCursors_Auto(0, 1, type);
            // area type changed (check direction)
            if (type == MapActionType.Area && conf.GridType != ConfigMapGrid.Multi)
                Activity.ConfigManager.OnMapAreaChanged();
        }
        #endregion
    }
}
