/*
 * Shows reconstructed ultrasound-style float data as a color-mapped image on an Android OpenGL ES
 * 3 surface, and also drives the reconstruction passes that produce that data. The view is its own
 * renderer: OnSurfaceCreated builds the shader program, spectrum texture, reconstructors and
 * volume store through Init, and SurfaceDestroyed disposes them. Reconstruct can first run the
 * measure reconstructor to derive speed and delay, then runs the array or matrix reconstructor
 * picked by the current config. AddData copies that output into the store, and ReceiveSlice or
 * ReceiveRange project the store into a buffer that LoadBuffer hands to drawing. Most public
 * methods do nothing while the surface is not loaded.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Opengl;
using Android.Graphics;
using Android.Views;
using Android.Util;
using OpenTK.Graphics.ES31;
using OpenTK;
using MathHelper = CoreLibrary.Utils.MathHelper;
using Javax.Microedition.Khronos.Opengles;
using Javax.Microedition.Khronos.Egl;

using Jalbetor.Classes;
using Jalbetor.Ogl;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Textures;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Compute;
using Jalbetor.Ogl.Compute.Reconstructors;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using Jalbetor.Utils;

namespace Jalbetor.UI.Plots
{
    public class BscanImage : GLSurfaceView, GLSurfaceView.IRenderer
    {
        public event Action Loaded;
        public event Action Unloaded;

        /// <summary>
        /// True only between OnSurfaceCreated and SurfaceDestroyed; public methods check it before
        /// touching GL-backed objects.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Set whenever the quad size must be recomputed; cleared only once UpdateDataModel finds a
        /// positive width and height.
        /// </summary>
        private bool _modelDirty;
        private SquareModel _dataModel;
        /// <summary>
        /// Buffer drawn each frame. It is only referenced, never disposed here, and is set to null
        /// on surface events and in Clear, which makes OnDrawFrame draw just the clear color.
        /// </summary>
        private StorageBufferObject _dataBuffer;
        private ShaderProgram _program;
        /// <summary>
        /// CPU-side 256-entry color table built once; _spectrum is its texture, rebuilt in every
        /// Init.
        /// </summary>
        private Spectrum _colorTable;
        private Texture _spectrum;
        private MatrixReconstructor _matrixReconstructor;
        private ArrayReconstructor _arrayReconstructor;
        private MeasureReconstructor _measureReconstructor;
        private VolumeStore2D _store;
        private OrthographicCamera _camera;

        #region Constructors
        public BscanImage(Context context) : base(context)
        {
            Initialize();
        }

        public BscanImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {
            // Asks for an ES 3 context; this must happen before SetRenderer.
            SetEGLContextClientVersion(3);
            SetRenderer(this);
            // Frames are drawn only when RequestRender is called (through Render) or the surface
            // changes, not continuously.
            RenderMode = Rendermode.WhenDirty;

            // The camera works in image pixel units, from 0 to ImageWidth and 0 to ImageHeight,
            // with depth 0 to 1.
            _camera = new OrthographicCamera(0, SaftConfig.ImageWidth, 0, SaftConfig.ImageHeight, 0, 1);
            _colorTable = Spectrum.MakeColorSpectrum(256, SaftConfig.COLOR_TABLE);

            // These objects live for the whole view; their Init runs in each OnSurfaceCreated and
            // Dispose in SurfaceDestroyed.
            _dataModel = new SquareModel();
            _measureReconstructor = new MeasureReconstructor(Context);
            _arrayReconstructor = new ArrayReconstructor(Context);
            _matrixReconstructor = new MatrixReconstructor(Context);
            _store = new VolumeStore2D(Context);
        }

        /// <summary>
        /// The getter truncates the camera bounds to int. New bounds set here reach the projection
        /// matrix only when Render refreshes it.
        /// </summary>
        public Rect Rect
        {
            get => new Rect((int)_camera.Left, (int)_camera.Top, (int)_camera.Right, (int)_camera.Bottom);

            set
            {
                _camera.Left = value.Left;
                _camera.Top = value.Top;
                _camera.Right = value.Right;
                _camera.Bottom = value.Bottom;
            }
        }

        /// <summary>
        /// Read on every access, so config changes made elsewhere apply on the next call.
        /// </summary>
        private static BscanConfig Config => MainApplication.CurrentConfig;

        public void OnSurfaceCreated(IGL10 gl, EGLConfig config)
        {
            // Set first, because Render and UpdateModelsAndBuffers inside Init return early while
            // _loaded is false. A new context has none of the old GL objects, so the old buffer is
            // dropped and the quad re-sized.
            _loaded = true;
            _dataBuffer = null;
            _modelDirty = true;

            Init();
            Render();
            Loaded?.Invoke();
        }

        public override void SurfaceDestroyed(ISurfaceHolder holder)
        {
            // Cleared first so later public calls and QueueEvent skip GL work on the dead context.
            _loaded = false;
            _dataBuffer = null;
            _modelDirty = true;

            _dataModel?.Dispose();
            _program?.Dispose();
            _spectrum?.Dispose();
            _store?.Dispose();

            _matrixReconstructor.Dispose();
            _arrayReconstructor.Dispose();
            _measureReconstructor.Dispose();

            base.SurfaceDestroyed(holder);
            Unloaded?.Invoke();
        }

        public void OnSurfaceChanged(IGL10 gl, int width, int height)
        {
            // The viewport follows the surface size while the projection stays in image units, so
            // the image is stretched to fill the view.
            GL.Viewport(0, 0, width, height);
            Render();
        }

        public void OnDrawFrame(IGL10 gl)
        {
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.Blend);
            GL.ClearColor(SaftConfig.CLEAR_COLOR);
            GL.Clear(ClearBufferMask.ColorBufferBit);

            // Nothing to draw until LoadBuffer supplies data.
            if (_dataBuffer is null)
                return;

            // Must run before the uniforms, because u_dataWidth and u_dataHeight are read from
            // _dataModel.Size.
            UpdateDataModel();
            var config = Config;

            _program.Enable();
            _program.SetUniform("u_projection", _camera.Projection, false);
            _program.SetUniform("u_gain", (float)MathHelper.GetCalculatedGain(config.ColorGain));
            _program.SetUniform("u_threshold", 0f);
            _program.SetUniform("u_dataWidth", (int)_dataModel.Size.X);
            _program.SetUniform("u_dataHeight", (int)_dataModel.Size.Y);
            // The color table goes on texture unit 0 to match the u_colorTable value 0, and the
            // data buffer on buffer binding 0.
            GL.ActiveTexture(TextureUnit.Texture0);
            _spectrum.Enable();
            _program.SetUniform("u_colorTable", 0);
            _dataBuffer?.EnableBinding(0);
            _dataModel.Draw();

            Texture.Disable();
        }

        private void Init()
        {
            GuiHelper.InitOglLimits();

            // Set shader program for data drawing
            var dataFrag = "#define INTERPOLATE\n";
            dataFrag += ShaderSource("2d/data.frag");
            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("tex.vert"), dataFrag);
            _program.Enable();
            // u_view is set once to identity; only u_projection and the data uniforms change per
            // frame.
            _program.SetUniform("u_view", Matrix4.Identity, false);
            ShaderProgram.Disable();

            // Set spectrum texture
            _spectrum?.Dispose();
            _spectrum = Texture.CreateFromSpectrum(_colorTable,
                                                    TextureWrapMode.ClampToEdge,
                                                    TextureMinFilter.Linear,
                                                    TextureMagFilter.Linear,
                                                    false);

            // Init reconstructors
            _measureReconstructor.Init();
            _arrayReconstructor.Init();
            _matrixReconstructor.Init();
            _store.Init();

            // Recreate buffers and models
            UpdateModelsAndBuffers();
        }

        /// <summary>
        /// Does nothing before the surface loads. Init calls it last, so every new context starts
        /// with dirty store buffers and a dirty quad.
        /// </summary>
        public void UpdateModelsAndBuffers()
        {
            if (!_loaded)
                return;

            _store.MarkBuffersDirty();
            MarkModelDirty();
        }

        public void MarkModelDirty()
        {
            _modelDirty = true;
        }

        /// <summary>
        /// Runs action and then complete on the GL thread. When the surface is not loaded, action
        /// is skipped but complete still runs at once, so a caller waiting for completion is not
        /// left hanging.
        /// </summary>
        public void QueueEvent(Action action, Action complete)
        {
            if (!_loaded)
            {
                complete?.Invoke();
                return;
            }

            base.QueueEvent(() =>
            {
                action?.Invoke();
                complete?.Invoke();
            });
        }

        /// <summary>
        /// Takes the keys of the matrix log in Matrix mode and of the array log otherwise, adding
        /// the measure log's value for the same key. Keys found only in the measure log are
        /// dropped. Example: source {a:5}, measure {a:2, b:3} gives {a:7}.
        /// </summary>
        public Dictionary<string, long> GetDebugLog(ConfigMeasurementMode mode)
        {
            var source = mode == ConfigMeasurementMode.Matrix ? _matrixReconstructor.DebugLog : _arrayReconstructor.DebugLog;
            var dict = new Dictionary<string, long>();

            foreach (var (key, value) in source)
            {
                var newVal = value;

                if (_measureReconstructor.DebugLog.ContainsKey(key))
                    newVal += _measureReconstructor.DebugLog[key];

                dict.Add(key, newVal);
            }

            return dict;
        }

        #region Render
        public void Render()
        {
            if (!_loaded)
                return;

            RefreshMatrices();
            RequestRender();
        }
        #endregion

        #region Reconstruction
        /// <summary>
        /// Sends the data to the reconstructor of the current mode; other modes ignore it.
        /// </summary>
        public void LoadReconstructedData(float[] data)
        {
            if (!_loaded)
                return;

            switch (Config.MeasurementMode)
            {
                case ConfigMeasurementMode.Array:
                    _arrayReconstructor.LoadReconstructedData(data);
                    break;
                case ConfigMeasurementMode.Matrix:
                    _matrixReconstructor.LoadReconstructedData(data);
                    break;
            }
        }

        public void Clear()
        {
            // Cleared before the loaded check, so drawing stops even without a surface; the
            // reconstructor and store clearing is queued to the GL thread.
            _dataBuffer = null;

            if (!_loaded)
                return;

            base.QueueEvent(() =>
            {
                _measureReconstructor.ClearData();
                _arrayReconstructor.ClearData();
                _matrixReconstructor.ClearData();

                ClearStore();
                Render();
            });
        }

        public void LoadBuffer(StorageBufferObject buffer)
        {
            _dataBuffer = buffer;
        }

        /// <summary>
        /// Returns null when not loaded, not yet reconstructed, or in a mode other than Array or
        /// Matrix.
        /// </summary>
        public float[] ReadData()
        {
            if (!_loaded)
                return null;

            switch (Config.MeasurementMode)
            {
                case ConfigMeasurementMode.Array:
                {
                    if (!_arrayReconstructor.IsReconstructed)
                        return null;

                    return _arrayReconstructor.ReadData(-1);
                }
                case ConfigMeasurementMode.Matrix:
                {
                    if (!_matrixReconstructor.IsReconstructed)
                        return null;

                    // Matrix output holds one image per slice; for example a 100×200 image with 10
                    // slices reads 200000 floats.
                    var size = SaftConfig.ImageWidth * SaftConfig.ImageHeight * Config.MatrixSliceCount;
                    return _matrixReconstructor.ReadData(size);
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the computed speed and delay into the shared config object, so later readers of
        /// Config see them. They start as the configured values and are replaced by measured ones
        /// when UseMeasuredValues is set. The result matches what ReadData would return for the
        /// same mode.
        /// </summary>
        public float[] Reconstruct(float[] measureData, float[] rawData)
        {
            if (!_loaded)
                return null;

            // Apply config
            var config = Config;
            config.ComputedMaterialSpeed = config.MaterialSpeed;
            config.ComputedTractDelay = config.TractDelay;

            // Process measured values
            if (config.UseMeasuredValues)
            {
                _measureReconstructor.LoadData(measureData);
                _measureReconstructor.Reconstruct(config);
                var data = _measureReconstructor.Read();
                config.ComputedMaterialSpeed = data.Speed;
                config.ComputedTractDelay = data.Delay;
            }

            switch (config.MeasurementMode)
            {
                case ConfigMeasurementMode.Array:
                {
                    _arrayReconstructor.LoadData(rawData);
                    _arrayReconstructor.Reconstruct(config);
                    return _arrayReconstructor.ReadData(-1);
                }
                case ConfigMeasurementMode.Matrix:
                {
                    _matrixReconstructor.LoadData(rawData);
                    _matrixReconstructor.Reconstruct(config);
                    var size = SaftConfig.ImageWidth * SaftConfig.ImageHeight * config.MatrixSliceCount;
                    return _matrixReconstructor.ReadData(size);
                }
            }

            return null;
        }

        public void ClearStore() => _store.MarkBuffersClean();

        /// <summary>
        /// Copies the current mode's reconstructor output into the store at the given offsets. It
        /// does nothing in other modes or when that output buffer is null, and it does not check
        /// _loaded.
        /// </summary>
        public void AddData(int xOffset = 0, int zOffset = 0, bool mip = true)
        {
            StorageBufferObject buffer = null;

            switch (Config.MeasurementMode)
            {
                case ConfigMeasurementMode.Array:
                    buffer = _arrayReconstructor.OutputBuffer;
                    break;
                case ConfigMeasurementMode.Matrix:
                    buffer = _matrixReconstructor.OutputBuffer;
                    break;
            }

            if (buffer is null)
                return;

            _store.AddData(buffer, xOffset, zOffset, mip);
        }

        /// <summary>
        /// A C-scan projection takes a C slice and any other projection a B slice, at
        /// SliceEndIndex. The data is read back from the buffer, and both outputs stay null when
        /// not loaded or when the store returns null.
        /// </summary>
        public void ReceiveSlice(out StorageBufferObject buffer, out float[] data, int offset = 0)
        {
            buffer = null;
            data = null;

            if (!_loaded)
                return;

            var config = Config;
            buffer = config.ProjectionType == ConfigProjectionView.CScan
                ? _store.ProcessCSlice(config.SliceEndIndex, offset)
                : _store.ProcessBSlice(config.SliceEndIndex, offset);

            data = buffer?.ReadFloats();
        }

        /// <summary>
        /// Same as ReceiveSlice, but projects the range from SliceStartIndex to SliceEndIndex.
        /// </summary>
        public void ReceiveRange(out StorageBufferObject buffer, out float[] data, int offset = 0)
        {
            buffer = null;
            data = null;

            if (!_loaded)
                return;

            var config = Config;
            buffer = config.ProjectionType == ConfigProjectionView.CScan
                ? _store.ProcessCRange(config.SliceStartIndex, config.SliceEndIndex, offset)
                : _store.ProcessBRange(config.SliceStartIndex, config.SliceEndIndex, offset);

            data = buffer?.ReadFloats();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Bscan and Crack use ImageWidth wide and 41 rows for C-scan, otherwise ImageHeight rows.
        /// Map uses TextureWidth with TextureDepth for C-scan, otherwise TextureHeight. Other modes
        /// leave 0×0, so the method returns with the flag still set and tries again on the next
        /// frame.
        /// </summary>
        protected void UpdateDataModel()
        {
            if (!_modelDirty)
                return;

            var width = 0;
            var height = 0;
            var mode = AppSettings.Mode;

            switch (mode)
            {
                case ModeOption.Bscan:
                case ModeOption.Crack:
                {
                    var b = mode == ModeOption.Crack ? MainApplication.CurrentCrack : MainApplication.CurrentBscan;
                    width = SaftConfig.ImageWidth;
                    height = b.Config.ProjectionType == ConfigProjectionView.CScan ? 41 : SaftConfig.ImageHeight;
                    break;
                }
                case ModeOption.Map:
                {
                    var m = MainApplication.CurrentMap;
                    width = m.Config.TextureWidth;
                    height = m.Config.ProjectionType == ConfigProjectionView.CScan ? m.Config.TextureDepth : m.Config.TextureHeight;
                    break;
                }
            }

            if (width <= 0 || height <= 0)
                return;

            _dataModel.UpdateSize(width, height);
            _modelDirty = false;
        }

        /// <summary>
        /// Called from Render before each RequestRender, so Rect changes reach u_projection.
        /// </summary>
        protected void RefreshMatrices()
        {
            RefreshProjectionMatrix();
        }

        private void RefreshProjectionMatrix()
        {
            _camera.RefreshProjectionMatrix();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Shader files are loaded from the app's Assets.
        /// </summary>
        private string ShaderSource(string filename) => GuiHelper.ShaderSource(Context.Assets, filename);
        #endregion
    }
}
