/*
 * Displays a reconstructed 3D volume in an OpenGL ES view and also runs the GPU reconstruction
 * that produces it. Callers pass measurement arrays to Reconstruct or load finished results, then
 * call AddData to copy the active reconstructor's output buffer into the volume store. Each frame
 * draws that store into an offscreen framebuffer, either by MIP ray marching or as an iso-surface,
 * and then shows the framebuffer texture as a full-screen quad. The mini cube and origin gizmo are
 * drawn next into small corner quads. Rendering is on demand, so every camera or data change has
 * to be followed by Render, and most public entry points do nothing until OnSurfaceCreated has set
 * _loaded. GL objects belong to the context on the render thread, and QueueEvent(action, complete)
 * lets callers run work there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.Content;
using Android.OS;
using Android.Opengl;
using Android.Runtime;
using Android.Support.V7.Preferences;
using Android.Util;
using Android.Views;
using Java.Interop;
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;
using Jalbetor.Classes;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Compute;
using Jalbetor.Ogl.Compute.Reconstructors;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Renders;
using Jalbetor.Utils;
using OpenTK;
using OpenTK.Graphics.ES31;
using Color = System.Drawing.Color;
using Math = System.Math;
using MathHelper = CoreLibrary.Utils.MathHelper;

namespace Jalbetor.UI.Plots
{
    /// <summary>
    /// Acts as its own renderer, so fields are shared between UI-thread callbacks (touch,
    /// save/restore, SurfaceDestroyed) and GL-thread callbacks (OnSurfaceCreated, OnSurfaceChanged,
    /// OnDrawFrame).
    /// </summary>
    public class VolumeImage : GLSurfaceView, GLSurfaceView.IRenderer
    {
        /// <summary>
        /// Samples per unit used while a drag is in progress, so RayStep becomes 1/64 instead of
        /// 1/Config3D.Sampling.
        /// </summary>
        private const float LOW_QUALITY = 64f;
        /// <summary>
        /// Only the direction of this vector is used; ResetCamera normalizes it and scales it to
        /// the default distance.
        /// </summary>
        private static readonly Vector3 CAMERA_POSITION = new Vector3(-0.6f, -0.5f, 1.0f) ;
        private static readonly Vector3 CAMERA_UP = Vector3.UnitY;

        /// <summary>
        /// Set on every scroll gesture and cleared when the finger lifts, so interaction uses
        /// coarse MIP sampling and a full-quality frame follows on release.
        /// </summary>
        protected bool IsRequiredLowerQuality;

        /// <summary>
        /// Length of the longest edge of the normalized volume, and the size of the full-screen
        /// quad.
        /// </summary>
        private const float SIZE = 1.0f;
        /// <summary>
        /// Edge lengths of the corner quads for the mini cube and origin gizmo, in the same units
        /// as SIZE.
        /// </summary>
        private const float CUBE_FACTOR = 0.2f;
        private const float ORIGIN_FACTOR = 0.2f;
        /// <summary>
        /// Zoom applied by ResetCamera; it lies inside the 0.75 to 10 clamp of ZoomFactor.
        /// </summary>
        private const float ZOOM_FACTOR = 1.5f;

        /// <summary>
        /// One offscreen target reused for three passes per frame; each pass clears it and draws,
        /// and its texture is copied to screen before the next pass, so the passes must stay
        /// sequential.
        /// </summary>
        private FrameBufferObject _fbo;
        private VolumeStore _store;

        /// <summary>
        /// The Array and Matrix reconstructors are selected by MeasurementMode; only one is used
        /// for a given call.
        /// </summary>
        private ArrayReconstructor _arrayReconstructor;
        private MatrixReconstructor _matrixReconstructor;

        /// <summary>
        /// Supplies measured speed and delay values that Reconstruct writes into the config when
        /// UseMeasuredValues is set.
        /// </summary>
        private MeasureReconstructor _measureReconstructor;

        private TextureRender _texRender;
        private ISORender _isoRender;
        private MIPRender _mipRender;
        private MiniCubeRender _cubeRender;
        private BoundingBoxRender _bbRender;
        private OriginRender _originRender;
        private BoxAxesRender _axisesRender;
        private SquareModel _viewportModel;
        private SquareModel _cubeViewportModel;
        private SquareModel _originViewportModel;
        /// <summary>
        /// _camera3D views the volume. _sCamera3D only follows rotations, not translation or zoom,
        /// and draws the corner gizmos. The two orthographic cameras place textured quads.
        /// </summary>
        private PerspectiveCamera _camera3D;
        private OrthographicCamera _camera2D;
        private PerspectiveCamera _sCamera3D;
        private OrthographicCamera _sCamera2D;
        /// <summary>
        /// Written only through ZoomFactor, so it always stays within the clamp.
        /// </summary>
        private float _zoom;

        /// <summary>
        /// Volume extents scaled so that the largest axis equals SIZE; for example, a model size of
        /// (2, 1, 4) becomes (0.5, 0.25, 1).
        /// </summary>
        private Vector3 _realSize = new Vector3(SIZE);
        /// <summary>
        /// Grid dimensions of the data; these stay zero until SetVolumeSizes runs.
        /// </summary>
        private Vector3 _dataSize = Vector3.Zero;

        /// <summary>
        /// True from OnSurfaceCreated until SurfaceDestroyed; guards the methods that need a GL
        /// context.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Whether the store holds something to draw. AddData and MarkStoreKeepData set it; Clear,
        /// ClearStore, SetVolumeSizes and both surface callbacks clear it.
        /// </summary>
        private bool _dataLoaded;

        private GestureDetector _gestureDetector;

        public event Action Loaded;
        public event Action Unloaded;

        public VolumeImage(Context context) : base(context)
        {
            Initialize();
        }

        public VolumeImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        /// <summary>
        /// Builds the CPU-side objects. Their Init methods run later from OnSurfaceCreated, once a
        /// GL context exists.
        /// </summary>
        private void Initialize()
        {
            // Client version 3 is needed for the ES 3.x calls made through OpenTK.Graphics.ES31.
            SetEGLContextClientVersion(3);

            // GLSurfaceView requires SetRenderer before the render mode is set.
            SetRenderer(this);
            // Frames are drawn only after RequestRender, which is why Render is called after each
            // change.
            RenderMode = Rendermode.WhenDirty;

            _texRender = new TextureRender(Context);
            // Starts with the unit-cube size; SetVolumeSizes replaces it once real sizes are
            // known.
            _mipRender = new MIPRender(Context) { RealSize = _realSize };
            _isoRender = new ISORender(Context) { Color = Color.FromArgb(Context.GetColor(Resource.Color.cIsoSurColor)) };
            _bbRender = new BoundingBoxRender(Context, _realSize.X, _realSize.Y, _realSize.Z) { Thickness = 2f, Color = Color.FromArgb(Context.GetColor(Resource.Color.cBlue)) };
            _originRender = new OriginRender(Context, 0.9f);
            _cubeRender = new MiniCubeRender(Context);
            // Receives a zero data size here; SetSizes in SetVolumeSizes updates it.
            _axisesRender = new BoxAxesRender(Context, _dataSize, _realSize);

            _viewportModel = new SquareModel2(SIZE, SIZE);
            _cubeViewportModel = new SquareModel2(CUBE_FACTOR, CUBE_FACTOR);
            _originViewportModel = new SquareModel2(ORIGIN_FACTOR, ORIGIN_FACTOR);
            // The 16:9 aspect is a starting value; RefreshProjectionMatrix replaces it with the
            // view's width/height on every Render.
            _camera3D = new PerspectiveCamera(MathHelper.DegreesToRadians(80f), 16f / 9f, .01f, 1000f);
            // Spans -0.5 to 0.5, which matches the SIZE-wide quads.
            _camera2D = new OrthographicCamera(-.5f, .5f, .5f, -.5f);
            // Has a narrower near/far range than the main camera, because it only frames the
            // unit-sized gizmos.
            _sCamera3D = new PerspectiveCamera(MathHelper.DegreesToRadians(80f), 16f / 9f, .1f, 10f);
            _sCamera2D = new OrthographicCamera(-.5f, .5f, .5f, -.5f);

            _measureReconstructor = new MeasureReconstructor(Context);
            _arrayReconstructor = new ArrayReconstructor(Context);
            _matrixReconstructor = new MatrixReconstructor(Context);
            _store = new VolumeStore2D(Context);

            // The listener calls back into this view to rotate, translate and zoom.
            _gestureDetector = new GestureDetector(Context, new OglViewGestures(this));

            // Must come last, because it needs both 3D cameras and _realSize to exist.
            ResetCamera();
        }

        public float ZoomFactor
        {
            get => _zoom;
            // Clamps to 0.75 to 10; for example, a pinch that would reach 12 stops at 10.
            set => _zoom = MathHelper.Clamp(value, 0.75f, 10f);
        }

        public bool IsDataLoaded => _dataLoaded;

        private static VolumeConfig Config3D => MainApplication.Config3D;
        private static BscanConfig Config => MainApplication.CurrentConfig;

        /// <summary>
        /// Centre-to-corner distance of the volume times 1.75; for a unit cube, 0.866 × 1.75 ≈
        /// 1.52. It changes whenever _realSize changes.
        /// </summary>
        private float DefaultCameraDistance => (0.5f * _realSize).Length * 1.75f;
        /// <summary>
        /// Always based on the unit cube, so the gizmo camera distance does not depend on the data
        /// shape.
        /// </summary>
        private float DefaultSubCameraDistance => (0.5f * new Vector3(SIZE)).Length * 1.75f;

        /// <summary>
        /// Runs on the GL thread for every new context. _dataLoaded is cleared because nothing has
        /// been added to the store since the context was created. Loaded is raised on this thread
        /// after the first frame request.
        /// </summary>
        public void OnSurfaceCreated(IGL10 gl, EGLConfig config)
        {
            _loaded = true;
            _dataLoaded = false;

            Init();
            Render();

            Loaded?.Invoke();
        }

        /// <summary>
        /// Flags are cleared first so that guarded methods stop touching GL objects. All objects
        /// are released before the base call, and Unloaded is raised last.
        /// </summary>
        public override void SurfaceDestroyed(ISurfaceHolder holder)
        {
            _loaded = false;
            _dataLoaded = false;
            
            _fbo?.Dispose();
            _store?.Dispose();
            
            _arrayReconstructor.Dispose();
            _matrixReconstructor.Dispose();

            _measureReconstructor.Dispose();
            
            _viewportModel?.Dispose();
            _cubeViewportModel?.Dispose();
            _originViewportModel?.Dispose();

            _texRender?.Dispose();
            _mipRender?.Dispose();
            _isoRender?.Dispose();
            _cubeRender?.Dispose();
            _bbRender?.Dispose();
            _originRender?.Dispose();
            _axisesRender?.Dispose();

            base.SurfaceDestroyed(holder);

            Unloaded?.Invoke();
        }

        /// <summary>
        /// The framebuffer is recreated at the new size, and Render recomputes the projection
        /// matrices with the new aspect ratio.
        /// </summary>
        public void OnSurfaceChanged(IGL10 gl, int width, int height)
        {
            GL.Viewport(0, 0, width, height);

            SetupFBO(width, height);
            Render();
        }

        /// <summary>
        /// Draws the main image into the FBO and copies it across the whole viewport. The cube and
        /// origin then reuse the same FBO, cleared to transparent, so blending shows the main image
        /// behind the corner quads.
        /// </summary>
        public void OnDrawFrame(IGL10 gl)
        {
            // Alpha blending makes the transparent background of the gizmo passes see-through.
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            GL.ClearColor(SaftConfig.CLEAR_COLOR);
            GL.Clear(ClearBufferMask.ColorBufferBit);

            RenderMainToFBO();
            _texRender.DrawAsPlain(_fbo.Texture, _viewportModel, _camera2D);

            if (Config3D.ShowMiniCube)
            {
                RenderCubeToFBO();
                _texRender.DrawAsPlain(_fbo.Texture, _cubeViewportModel, _sCamera2D);

                RenderOriginToFBO();
                _texRender.DrawAsPlain(_fbo.Texture, _originViewportModel, _sCamera2D);
            }
        }

        /// <summary>
        /// Always consumes the event. When the finger lifts, low quality is switched off and a
        /// full-quality frame is requested.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            _gestureDetector.OnTouchEvent(e);

            if (e.Action == MotionEventActions.Up)
            {
                IsRequiredLowerQuality = false;
                Render();
            }

            return true;
        }

        /// <summary>
        /// Saves zoom and both cameras' position and look-at points, but only the main camera's up
        /// vector; restore applies that one up vector to both cameras.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
        {
            OglViewSavedState state = new OglViewSavedState(base.OnSaveInstanceState())
            {
                ZoomFactor = ZoomFactor,
                Up = new[] { _camera3D.Up.X, _camera3D.Up.Y, _camera3D.Up.Z },
                CameraLookAt = new[] { _camera3D.LookAt.X, _camera3D.LookAt.Y, _camera3D.LookAt.Z },
                CameraPosition = new[] { _camera3D.Position.X, _camera3D.Position.Y, _camera3D.Position.Z },
                SubCameraLookAt = new[] { _sCamera3D.LookAt.X, _sCamera3D.LookAt.Y, _sCamera3D.LookAt.Z },
                SubCameraPosition = new[] { _sCamera3D.Position.X, _sCamera3D.Position.Y, _sCamera3D.Position.Z }
            };

            return state;
        }

        /// <summary>
        /// Reads each array at indices 0 to 2, matching the three components written on save.
        /// States of any other type go to the base class unchanged.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is OglViewSavedState savedState)
            {
                base.OnRestoreInstanceState(savedState.SuperState);

                ZoomFactor = savedState.ZoomFactor;

                _camera3D.SetViewParameters(
                    new Vector3(savedState.CameraPosition[0], savedState.CameraPosition[1], savedState.CameraPosition[2]),
                    new Vector3(savedState.CameraLookAt[0], savedState.CameraLookAt[1], savedState.CameraLookAt[2]),
                    new Vector3(savedState.Up[0], savedState.Up[1], savedState.Up[2])
                );

                _sCamera3D.SetViewParameters(
                    new Vector3(savedState.SubCameraPosition[0], savedState.SubCameraPosition[1], savedState.SubCameraPosition[2]),
                    new Vector3(savedState.SubCameraLookAt[0], savedState.SubCameraLookAt[1], savedState.SubCameraLookAt[2]),
                    new Vector3(savedState.Up[0], savedState.Up[1], savedState.Up[2])
                );

                return;
            }

            base.OnRestoreInstanceState(state);
        }

        /// <summary>
        /// complete runs in both branches. Without a surface, action is dropped and complete runs
        /// on the calling thread; otherwise both run in order on the GL thread.
        /// </summary>
        public void QueueEvent(Action action, Action complete)
        {
            if (!_loaded)
            { 
                complete?.Invoke();
                return;
            }

            QueueEvent(() =>
            {
                action?.Invoke();
                complete?.Invoke();
            });
        }

        /// <summary>
        /// Takes the per-step times of the reconstructor chosen by mode and adds the measure
        /// reconstructor's time for the same key. Keys found only in the measure log are left out;
        /// for example, {load:5} and {load:2, x:3} give {load:7}.
        /// </summary>
        public Dictionary<string, long> GetDebugLog(ConfigMeasurementMode mode)
        {
            Dictionary<string, long> logs = mode == ConfigMeasurementMode.Matrix ? _matrixReconstructor.DebugLog : _arrayReconstructor.DebugLog;
            Dictionary<string, long> result = new Dictionary<string, long>();

            foreach (var (name, time) in logs)
            {
                long combinedTime = time;

                if (_measureReconstructor.DebugLog.ContainsKey(name))
                {
                    combinedTime += _measureReconstructor.DebugLog[name];
                }

                result.Add(name, combinedTime);
            }

            return result;
        }

        /// <summary>
        /// Does nothing before the surface exists. It recomputes the matrices on the calling thread
        /// and then schedules one frame.
        /// </summary>
        public void Render()
        {
            if (!_loaded)
            { 
                return;
            }

            RefreshMatrices();
            RequestRender();
        }

        /// <summary>
        /// _dataLoaded is cleared at once, even without a surface, so the next frame skips the
        /// volume. The GPU-side clearing is queued to the GL thread.
        /// </summary>
        public void Clear()
        {
            _dataLoaded = false;

            if (!_loaded)
            {
                return;
            }

            QueueEvent(() =>
            {
                _measureReconstructor.ClearData();
                _arrayReconstructor.ClearData();
                _matrixReconstructor.ClearData();

                ClearStore();
                Render();
            });
        }

        /// <summary>
        /// Mutates the passed config. The computed speed and delay default to the configured values
        /// and are replaced by measured ones when UseMeasuredValues is set. The measurement pass
        /// must run first, because the main reconstruction receives the same config. Returns null
        /// without a surface or for an unknown mode.
        /// </summary>
        public float[] Reconstruct(float[] measureData, float[] rawData, BscanConfig config)
        {
            if (!_loaded)
            {
                return null;
            }

            config.ComputedMaterialSpeed = config.MaterialSpeed;
            config.ComputedTractDelay = config.TractDelay;

            if (config.UseMeasuredValues)
            {
                _measureReconstructor.LoadData(measureData);
                _measureReconstructor.Reconstruct(config);

                MeasureData result = _measureReconstructor.Read();

                config.ComputedMaterialSpeed = result.Speed;
                config.ComputedTractDelay = result.Delay;
            }

            switch (config.MeasurementMode)
            {
                case ConfigMeasurementMode.Array:
                    _arrayReconstructor.LoadData(rawData);
                    _arrayReconstructor.Reconstruct(config);
                    return _arrayReconstructor.ReadData();
                case ConfigMeasurementMode.Matrix:
                    _matrixReconstructor.LoadData(rawData);
                    _matrixReconstructor.Reconstruct(config);
                    // Reads width × height × slice count floats; for example, ImageWidth 100,
                    // ImageHeight 50 and 4 slices give 20000 values.
                    return _matrixReconstructor.ReadData(SaftConfig.ImageWidth * SaftConfig.ImageHeight * config.MatrixSliceCount);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the global current config's mode, not a passed one. Data for any other mode is
        /// ignored.
        /// </summary>
        public void LoadReconstructedData(float[] data)
        {
            if (!_loaded)
            { 
                return;
            }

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

        /// <summary>
        /// Normalizes the model size by its largest axis, keeps the camera direction but resets its
        /// distance for the new size, and leaves zoom unchanged. Only the active VolumeType's
        /// renderer is updated, so switching type later needs another call. The volume is not drawn
        /// again until data is added.
        /// </summary>
        public void SetVolumeSizes(Vector3 dataSize, Vector3 modelSize)
        {
            if (!_loaded)
            {
                return;
            }

            _dataSize = new Vector3(dataSize);
            _dataLoaded = false;

            var largestSize = Math.Max(Math.Max(modelSize.X, modelSize.Y), modelSize.Z);
            _realSize = new Vector3(modelSize.X / largestSize * SIZE, modelSize.Y / largestSize * SIZE, modelSize.Z / largestSize * SIZE);

            _camera3D.SetViewParameters(
                Vector3.Normalize(_camera3D.Position) * DefaultCameraDistance,
                _camera3D.LookAt,
                _camera3D.Up
            );

            _bbRender.Size = _realSize;
            _axisesRender.SetSizes(_dataSize, _realSize);

            switch (Config3D.VolumeType)
            {
                case ConfigVolumeType.MIP:
                    _mipRender.RealSize = _realSize;
                    _mipRender.DataSize = _dataSize;
                    break;
                case ConfigVolumeType.MarchingCubes:
                    _isoRender.Processor.CreateModel(_dataSize, _realSize);
                    break;
            }
        }

        /// <summary>
        /// Builds the iso-surface from the store's current buffer using both global configs; this
        /// method is not guarded by _loaded.
        /// </summary>
        public void GenerateIsoSurface()
        {
            _isoRender.Processor.Process(_store.StoreBuffer, Config3D, Config);
        }

        /// <summary>
        /// Only the MIP renderer uses these offsets.
        /// </summary>
        public void SetStoreOffsets(int x, int z)
        {
            _mipRender.OffsetX = x;
            _mipRender.OffsetZ = z;
        }

        /// <summary>
        /// Keeps drawing what the store holds. Before the first AddData there is no store texture
        /// yet, and nothing is kept.
        /// </summary>
        public void MarkStoreKeepData()
        {
            _dataLoaded = _store.StoreBuffer != null;
        }

        /// <summary>
        /// Used by Clear on the GL thread after the reconstructors are emptied.
        /// </summary>
        public void ClearStore()
        {
            _dataLoaded = false;
            _store.MarkBuffersClean();
        }

        /// <summary>
        /// The buffers are marked dirty before Clear, so the queued clear runs against buffers that
        /// are already flagged for reallocation.
        /// </summary>
        public void ReallocateStore()
        {
            _store.MarkBuffersDirty();
            Clear();
        }

        /// <summary>
        /// Copies the active reconstructor's output into the store at the given offsets. It returns
        /// with nothing changed when there is no output buffer or the mode is unknown. It does not
        /// request a frame.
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

            if (buffer == null)
            { 
                return;
            }

            _store.AddData(buffer, xOffset, zOffset, mip);
            _dataLoaded = true;
        }

        /// <summary>
        /// Points both 3D cameras at the origin from the same direction; it does not render, so
        /// callers follow it with Render, as the double tap does.
        /// </summary>
        public void ResetCamera()
        {
            ZoomFactor = ZOOM_FACTOR;

            _camera3D.SetViewParameters(
                Vector3.Normalize(CAMERA_POSITION) * DefaultCameraDistance,
                Vector3.Zero,
                CAMERA_UP
            );

            _sCamera3D.SetViewParameters(
                Vector3.Normalize(CAMERA_POSITION) * DefaultSubCameraDistance,
                Vector3.Zero,
                CAMERA_UP
            );
        }

        /// <summary>
        /// Moves only the main camera, so the corner gizmos stay centred.
        /// </summary>
        public void Translate(float xDelta, float yDelta)
        {
            _camera3D.Translate(xDelta, yDelta);
        }

        /// <summary>
        /// Applying the same angles to both cameras keeps the mini cube's orientation matching the
        /// main view.
        /// </summary>
        public void Rotate(double xAngle, double yAngle, double zAngle)
        {
            _camera3D.Rotate(xAngle, yAngle, zAngle);
            _sCamera3D.Rotate(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// Must run before each frame request, since Width, Height, zoom and slice bounds may have
        /// changed.
        /// </summary>
        protected void RefreshMatrices()
        {
            RefreshModelMatrix();
            RefreshViewMatrix();
            RefreshProjectionMatrix();
        }

        /// <summary>
        /// Centres the MIP volume on the origin and shifts it along z by the slice start; for
        /// example, size (1, 1, 1) with start 0.25 gives (-0.5, -0.5, -0.25). For a 2:1 view, the
        /// cube quad sits at x = 0.5 × (0.1 − 1) = -0.45 and y = 0.4, and the origin quad is one
        /// half cube width further along at x = -0.35.
        /// </summary>
        private void RefreshModelMatrix()
        {
            GetBounds(out float start, out float end);

            var translationVolume = new Vector3(0, 0, start) - 0.5f * _realSize;
            _mipRender.Model.ModelMatrix = Matrix4.CreateTranslation(translationVolume);

            float aspectRatio = (float)Width / Height;

            _cubeViewportModel.ModelMatrix = Matrix4.CreateTranslation(
                0.5f * (_cubeViewportModel.Size.X / aspectRatio - _viewportModel.Size.X),
                -0.5f * (_cubeViewportModel.Size.Y - _viewportModel.Size.Y), 0);

            _originViewportModel.ModelMatrix =
                Matrix4.CreateTranslation(
                    0.5f * (_originViewportModel.Size.X / aspectRatio - _viewportModel.Size.X) +
                    _cubeViewportModel.Size.X * 0.5f,
                    -0.5f * (_originViewportModel.Size.Y - _viewportModel.Size.Y), 0);
        }

        private void RefreshViewMatrix()
        {
            _camera3D.RefreshViewMatrix();
            _sCamera3D.RefreshViewMatrix();
        }

        /// <summary>
        /// Both 3D cameras take the view's aspect ratio, but only the main camera receives the
        /// zoom.
        /// </summary>
        private void RefreshProjectionMatrix()
        {
            _camera3D.Aspect = (float)Width / Height;
            _camera3D.ZoomFactor = _zoom;

            _camera3D.RefreshProjectionMatrix();
            
            _sCamera3D.Aspect = (float)Width / Height;
            
            _sCamera3D.RefreshProjectionMatrix();
            _camera2D.RefreshProjectionMatrix();
        }

        /// <summary>
        /// Runs on the GL thread from OnSurfaceCreated. The OpenGL limits are read first, then
        /// every renderer, the store and the reconstructors are initialized.
        /// </summary>
        private void Init()
        {
            GuiHelper.InitOglLimits();

            _texRender.Init();
            _cubeRender.Init();
            _bbRender.Init();
            _originRender.Init();
            _axisesRender.Init();
            _mipRender.Init();
            _isoRender.Init();
            _store.Init();
            _measureReconstructor.Init();
            _arrayReconstructor.Init();
            _matrixReconstructor.Init();
        }

        /// <summary>
        /// Skipped without a surface or at a zero size. The previous framebuffer is disposed before
        /// it is replaced.
        /// </summary>
        private void SetupFBO(int width, int height)
        {
            if (!_loaded)
            { 
                return;
            }

            if (width <= 0 || height <= 0)
            {
                return;
            }

            _fbo?.Dispose();
            _fbo = new FrameBufferObject(width, height);
        }

        /// <summary>
        /// Clears colour and depth, then draws the volume and afterwards the bounding box and axes,
        /// so the box is depth-tested against an iso-surface.
        /// </summary>
        private void RenderMainToFBO()
        {
            _fbo.Enable();

            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);

            GL.ClearColor(SaftConfig.CLEAR_COLOR);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            switch (Config3D.VolumeType)
            {
                case ConfigVolumeType.MIP:
                    RenderInternalByMIP();
                    break;
                case ConfigVolumeType.MarchingCubes:
                    RenderInternalByISO();
                    break;
            }

            RenderVolumeBox();
            _fbo.Disable(true);
        }

        /// <summary>
        /// The transparent clear colour lets only the cube show over the main image.
        /// </summary>
        private void RenderCubeToFBO()
        {
            _fbo.Enable();

            GL.Enable(EnableCap.DepthTest);

            GL.ClearColor(Color.Transparent);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            _cubeRender.Draw(_sCamera3D);

            _fbo.Disable(true);
        }

        private void RenderOriginToFBO()
        {
            _fbo.Enable();

            GL.Enable(EnableCap.DepthTest);

            GL.ClearColor(Color.Transparent);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            _originRender.Draw(_sCamera3D);

            _fbo.Disable(true);
        }

        /// <summary>
        /// Skipped until data is loaded. It passes the slice bounds and the camera position, and a
        /// ray step of, for example, 1/256 when Sampling is 256 or 1/64 while dragging.
        /// </summary>
        private void RenderInternalByMIP()
        {
            if (!_dataLoaded)
            { 
                return;
            }

            GetBounds(out float start, out float end);
            var config = Config;

            _mipRender.BoundStart = start;
            _mipRender.BoundEnd = end;

            _mipRender.CameraPosition = _camera3D.Position;

            _mipRender.RayStep = 1f / ( IsRequiredLowerQuality ? LOW_QUALITY : Config3D.Sampling );
            _mipRender.Threshold = config.Threshold;
            _mipRender.Gain = config.ColorGain;

            _mipRender.Draw(_store.StoreBuffer, _camera3D);
        }

        /// <summary>
        /// Subtracts half the volume depth to move the bounds into a range centred on zero; for
        /// example, depth 1 and start 0.25 become -0.25.
        /// </summary>
        private void RenderInternalByISO()
        {
            if (!_dataLoaded)
            {
                return;
            }

            GetBounds(out float start, out float end);

            _isoRender.BoundStart = start - _realSize.Z * .5f;
            _isoRender.BoundEnd = end - _realSize.Z * .5f;

            _isoRender.Draw(_camera3D);
        }

        /// <summary>
        /// The box and axes are drawn only when ShowVolumeBoundingBox is set; the axes also take
        /// the 2D camera.
        /// </summary>
        private void RenderVolumeBox()
        {
            if (!Config3D.ShowVolumeBoundingBox)
            { 
                return;
            }

            _bbRender.Draw(_camera3D);
            _axisesRender.Draw(_camera3D, _camera2D);
        }

        /// <summary>
        /// Converts slice indices to z distances within _realSize.Z; for example, depth 1, max
        /// index 99, start 10 and end 50 give 0.101 and 0.505. In Slice mode start uses the end
        /// index, giving a single plane. Indices are clamped to 0..max, and both bounds are 0 when
        /// the max is not positive.
        /// </summary>
        private void GetBounds(out float start, out float end)
        {
            var config = Config;

            int maxSliceIndex = ConfigManager.GetMaxSliceIndex();

            if (maxSliceIndex > 0)
            {
                float pixelHeight = _realSize.Z / maxSliceIndex;

                start = pixelHeight * MathHelper.Clamp(config.RenderMode == ConfigRenderMode2D.Slice ? config.SliceEndIndex : config.SliceStartIndex, 0, maxSliceIndex);
                end = pixelHeight * MathHelper.Clamp(config.SliceEndIndex, 0, maxSliceIndex);
            }
            else
            {
                start = 0f;
                end = 0f;
            }
        }

        /// <summary>
        /// One finger rotates, three fingers translate, and two fingers pinch to zoom.
        /// _fXPrev/_fYPrev hold the last pointer position, but briefly hold the delta during a
        /// move.
        /// </summary>
        internal class OglViewGestures : GestureDetector.SimpleOnGestureListener
        {
            private readonly VolumeImage _view;

            private float _fXPrev;
            private float _fYPrev;

            private float _distance;
            private bool _isDistanceAvailable;

            public OglViewGestures(VolumeImage view)
            {
                _view = view;
            }

            /// <summary>
            /// Each new gesture resets the reference position and the pinch baseline.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                float xPos = e.GetX();
                float yPos = e.GetY();

                _fXPrev = xPos;
                _fYPrev = yPos;
                _isDistanceAvailable = false;

                return base.OnDown(e);
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                _view.ResetCamera();
                _view.Render();

                return base.OnDoubleTap(e);
            }

            /// <summary>
            /// Every scroll switches to low quality and requests a frame, including pointer counts
            /// of four or more, which otherwise do nothing.
            /// </summary>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                bool multiTouch = e2.PointerCount > 1;
                bool doubleFingers = e2.PointerCount == 2;
                bool tripleFingers = e2.PointerCount == 3;

                _view.IsRequiredLowerQuality = true;

                if (!multiTouch)
                {
                    // A quarter of the pixel movement becomes the rotation; moving 40 px right
                    // rotates by -10 about y, and vertical movement rotates about x.
                    _fXPrev = (e2.GetX() - _fXPrev) * 1f * 0.25f;
                    _fYPrev = (e2.GetY() - _fYPrev) * 1f * 0.25f;

                    _view.Rotate(-_fYPrev, -_fXPrev, 0);

                    _fXPrev = e2.GetX();
                    _fYPrev = e2.GetY();
                    _isDistanceAvailable = false;
                }
                else if (tripleFingers)
                {
                    // Three-finger moves translate by the full pixel delta.
                    _fXPrev = (e2.GetX() - _fXPrev) * 1f  * 1f;
                    _fYPrev = (e2.GetY() - _fYPrev) * 1f  * 1f;

                    _view.Translate(-_fXPrev, -_fYPrev);

                    _fXPrev = e2.GetX();
                    _fYPrev = e2.GetY();
                    _isDistanceAvailable = false;
                }
                else if (doubleFingers)
                {
                    Vector2 a = new Vector2(e2.GetX(1) - e2.GetX(0), e2.GetY(1) - e2.GetY(0));

                    // The first two-finger event only records the finger distance, so zoom changes
                    // start from the second event.
                    if (!_isDistanceAvailable)
                    {
                        _distance = a.Length;
                        _isDistanceAvailable = true;
                    }
                    else
                    {
                        // The scale is the ratio of the new distance to the previous one, clamped
                        // to 0.5–2; 200 px to 220 px gives 1.1. A zero previous distance gives 1.
                        float scale = MathHelper.Clamp(_distance > 0 ? a.Length / _distance : 1, 0.5f, 2f);

                        _view.ZoomFactor *= scale;
                        _distance = a.Length;
                    }
                }

                _view.Render();

                return base.OnScroll(e1, e2, distanceX, distanceY);
            }
        }
        /// <summary>
        /// WriteToParcel and the parcel constructor must use the same order: the zoom value first,
        /// then the five arrays.
        /// </summary>
        internal class OglViewSavedState : Preference.BaseSavedState
        {
            /// <summary>
            /// Android looks for a static CREATOR field on Parcelable types, and ExportField
            /// exposes this method under that name.
            /// </summary>
            [ExportField("CREATOR")]
            public static OglViewSavedStateCreator InitializeCreator()
            {
                return new OglViewSavedStateCreator();
            }

            public OglViewSavedState(IParcelable superState) : base(superState)
            {
            }

            /// <summary>
            /// Reads the fields in exactly the order WriteToParcel writes them.
            /// </summary>
            private OglViewSavedState(Parcel parcel) : base(parcel)
            {
                ZoomFactor = parcel.ReadFloat();

                Up = parcel.CreateFloatArray();
                CameraLookAt = parcel.CreateFloatArray();
                CameraPosition = parcel.CreateFloatArray();
                SubCameraLookAt = parcel.CreateFloatArray();
                SubCameraPosition = parcel.CreateFloatArray();
            }

            public override void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
            {
                base.WriteToParcel(dest, flags);

                dest.WriteFloat(ZoomFactor);

                dest.WriteFloatArray(Up);
                dest.WriteFloatArray(CameraLookAt);
                dest.WriteFloatArray(CameraPosition);
                dest.WriteFloatArray(SubCameraLookAt);
                dest.WriteFloatArray(SubCameraPosition);
            }

            public float ZoomFactor { get; set; }
            public float[] Up { get; set; }
            public float[] CameraLookAt { get; set; }
            public float[] CameraPosition { get; set; }
            public float[] SubCameraLookAt { get; set; }
            public float[] SubCameraPosition { get; set; }

            public class OglViewSavedStateCreator : Java.Lang.Object, IParcelableCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source)
                {
                    return new OglViewSavedState(source);
                }

                public Java.Lang.Object[] NewArray(int size)
                {
                    // Creates an array of the concrete saved-state type, returned through the
                    // Java.Lang.Object[] signature.
                    Java.Lang.Object[] result = new OglViewSavedState[size];
                    return result;
                }
            }
        }
    }
}
