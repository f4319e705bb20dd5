/*
 * Displays a grid of float samples as an image on an OpenGL ES 3 surface, coloring each sample
 * through a black-to-white spectrum texture in a fragment shader. When the surface is created,
 * Init builds the quad model, the shader program, the spectrum texture and a storage buffer, all
 * sized from ImageWidth and ImageHeight. LoadData and Clear fill that buffer, and OnDrawFrame
 * draws it only after data has been loaded. The _loaded flag makes the public calls do nothing
 * while no surface exists. GL objects are disposed on the render thread when the surface is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Opengl;
using Android.Util;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using Jalbetor.Ogl;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using Jalbetor.Utils;
using OpenTK;
using MathHelper = CoreLibrary.Utils.MathHelper;
using OpenTK.Graphics.ES31;
using Color = System.Drawing.Color;

namespace Jalbetor.UI.Plots
{
	public class ArableImage : GLSurfaceView, GLSurfaceView.IRenderer
	{
		public event Action Loaded;
		public event Action Unloaded;

		/// <summary>
		/// Black at 0 and white at 100 are the stops the 256-entry spectrum is built from; the 0
		/// entry is also the clear color used in OnDrawFrame.
		/// </summary>
		private static readonly Dictionary<double, Android.Graphics.Color> COLOR_TABLE = new Dictionary<double, Android.Graphics.Color>()
		{
			{ 0, Android.Graphics.Color.Argb(255, 0, 0, 0) },
			{ 100, Android.Graphics.Color.Argb(255, 255, 255, 255) }
		};

		private SquareModel _dataModel;

		private StorageBufferObject _dataBuffer;

		private ShaderProgram _program;

		private Spectrum _colorTable;
		private Texture _spectrum;

		private OrthographicCamera _camera;


		private bool _loaded;

		private bool _dataLoaded;

		
		public ArableImage(Context context) : base(context)
		{
			Initialize();
		}

		/// <summary>
		/// Constructor used to inflate from XML layout.
		/// </summary>
		public ArableImage(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		private void Initialize()
		{
			SetEGLContextClientVersion(3);
			SetRenderer(this);
			// With WhenDirty, a frame is drawn only after RequestRender, so Render must be called
			// after the data or Rect changes.
			RenderMode = Rendermode.WhenDirty;

			_camera = new OrthographicCamera()
			{
				Near = 0f,
				Far = 1f
			};

			_colorTable = Spectrum.MakeColorSpectrum(256, COLOR_TABLE);
		}
		
		/// <summary>
		/// The setter only changes the camera bounds; the projection is recomputed on the next
		/// Render through RefreshMatrices.
		/// </summary>
		public RectF Rect
		{
			get { return new RectF(_camera.Left, _camera.Top, _camera.Right, _camera.Bottom); }

			set
			{
				_camera.Left = value.Left;
				_camera.Top = value.Top;
				_camera.Right = value.Right;
				_camera.Bottom = value.Bottom;
			}
		}

		private int ImageWidth => 4096;
		/// <summary>
		/// Single gives 32 rows, Horizontal 64 and Vertical 1, and any other type keeps 1; with
		/// Horizontal the buffer holds 4096 × 64 floats, which is 1,048,576 bytes.
		/// </summary>
		private int ImageHeight
		{
			get
			{
				var k = 1;

				switch (MainApplication.ConfigConnection.Type)
				{
					case ConfigConnectionType.Single:
						k = 32;
						break;
					case ConfigConnectionType.Horizontal:
						k = 64;
						break;
					case ConfigConnectionType.Vertical:
						k = 1;
						break;
				}

				return k;
			}
		}

		public void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config)
		{
			// The flag is set before Render, which returns early while _loaded is false.
			_loaded = true;
			_dataLoaded = false;
			Init();
			Render();

			Loaded?.Invoke();
		}

		public override void SurfaceDestroyed(Android.Views.ISurfaceHolder holder)
		{
			_loaded = false;
			_dataLoaded = false;

			// The flags are cleared first, so later LoadData and Render calls return early;
			// disposal is queued so the GL calls run on the render thread.
			QueueEvent(() =>
			{
				_dataModel?.Dispose();
				_dataBuffer?.Dispose();
				_program?.Dispose();
				_spectrum?.Dispose();
			});

			base.SurfaceDestroyed(holder);

			Unloaded?.Invoke();
		}

		public void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height)
		{
			GL.Viewport(0, 0, width, height);
			Render();
		}

		public void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl)
		{
			GL.Disable(EnableCap.DepthTest);
			GL.Disable(EnableCap.CullFace);
			GL.Disable(EnableCap.Blend);

			GL.ClearColor(Color.FromArgb(COLOR_TABLE[0].ToArgb()));
			GL.Clear(ClearBufferMask.ColorBufferBit);


			// Without data, only the black background is drawn.
			if (!_dataLoaded) return;

			var ascan = MainApplication.ConfigAscan;

			_program.Enable();
			_program.SetUniform("u_projection", _camera.Projection);
			_program.SetUniform("u_gain", (float)MathHelper.GetCalculatedGain(ascan.SoftwareGain));

			// The spectrum is bound to unit 0, matching the value given to u_colorTable.
			GL.ActiveTexture(TextureUnit.Texture0);
			_spectrum.Enable();
			_program.SetUniform("u_colorTable", 0);

			_dataBuffer.EnableBinding();
			_dataModel.Draw();

			Texture.Disable();
		}

		

		
		/// <summary>
		///		Initializes rendering objects.
		/// </summary>
		private void Init()
		{
			GuiHelper.InitOglLimits();
			Rect = new RectF(0, 0, ImageWidth, ImageHeight);

			_dataModel = new SquareModel(ImageWidth, ImageHeight);

			// The dimensions are compiled into the shader as defines, so a change in connection
			// type takes effect only when Init runs again.
			var shaderSource = $"#define INTERPOLATE 0\n";
			shaderSource += $"#define DATA_WIDTH {ImageWidth}\n";
			shaderSource += $"#define DATA_HEIGHT {ImageHeight}\n";
			shaderSource += "#define INPUT_LEVEL " + MathHelper.FormatNumber(2047d) + "\n";

			shaderSource += ShaderSource("2d/arable.frag");

			_program?.Dispose();
			_program = ShaderProgram.Create(
				ShaderSource("tex.vert"),
				shaderSource
			);

			_program.Enable();
			_program.SetUniform("u_view", Matrix4.Identity);
			ShaderProgram.Disable();

			_spectrum?.Dispose();
			_spectrum = Texture.CreateFromSpectrum(_colorTable, TextureWrapMode.ClampToEdge,
				TextureMinFilter.Linear, TextureMagFilter.Linear);

			_dataBuffer?.Dispose();
			// Four bytes per float sample, one sample per pixel.
			_dataBuffer = StorageBufferObject.CreateEmpty(ImageWidth * ImageHeight * 4);
		}


		public void QueueEvent(Action action, Action complete)
		{
			// When there is no surface, the action is skipped but complete still runs, so callers
			// waiting on it are not left hanging.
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

		public void Render()
		{
			if (!_loaded)
				return;

			RefreshMatrices();
			RequestRender();
		}

		/// <summary>
		/// Writes straight to the buffer without requesting a frame, so the caller must call Render
		/// afterwards.
		/// </summary>
		public void LoadData(float[] data)
		{
			if (!_loaded)
				return;
			
			_dataBuffer.Update(data);
			_dataLoaded = true;
		}

		public void Clear()
		{
			// The flag is cleared even with no surface, so the next frame shows only the
			// background; the buffer is zeroed and redrawn on the render thread.
			_dataLoaded = false;

			if (!_loaded)
				return;

			QueueEvent(() =>
			{
				_dataBuffer.Update(new float[ImageWidth * ImageHeight]);
				Render();
			});
		}

		#region Helper Methods

		protected void RefreshMatrices()
		{
			RefreshProjectionMatrix();
		}

		private void RefreshProjectionMatrix()
		{
			_camera.RefreshProjectionMatrix();
		}

		
		private string ShaderSource(string filename)
		{
			return GuiHelper.ShaderSource(Context.Assets, filename);
		}

		#endregion
	}
}
