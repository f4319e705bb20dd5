/*
 * Draws a wire box: the constructor builds a BoundingBoxModel of the given size, Init compiles the
 * solid-colour shader and sends Color to it once, and Draw binds that shader, passes the model
 * matrix times the camera view plus the camera projection, and draws the model at the chosen line
 * width. Init must run before Draw, and again after Color changes, because the colour uniform is
 * set only there.
 */
using System.Drawing;
using Android.Content;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Renders
{
    public class BoundingBoxRender : RenderObject
    {
        private ShaderProgram _program;
        private readonly BoundingBoxModel _model;

        public float Thickness { get; set; } = 2;
        public Color Color { get; set; } = Color.Blue;

        
        public BoundingBoxRender(Context context, float width, float height, float depth) : base(context)
        {
            _model = new BoundingBoxModel(width, height, depth);
        }
        
        public BoundingBoxRender(Context context) : this(context, 1, 1, 1)
        {
        }


        public Vector3 Size
        {
            get => _model.Size;
            set => _model.SetSize(value.X, value.Y, value.Z);
        }

        public BoundingBoxModel Model => _model;

        public override void Init()
        {
            base.Init();

            // Init may run more than once, so any earlier program is released before it is
            // replaced.
            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("3d/color_solid.vert"), ShaderSource("3d/color_solid.frag"));
            _program.Enable();
            _program.SetUniform("u_color", Color);
            ShaderProgram.Disable();
        }


        public override void Dispose()
        {
            _program?.Dispose();
            _model?.Dispose();
        }


        public void Draw(Camera camera)
        {
            GL.Disable(EnableCap.CullFace);
            _program.Enable();
            _program.SetUniform("u_view", _model.ModelMatrix * camera.View);
            _program.SetUniform("u_projection", camera.Projection);
            // Line width is global GL state, so it is reset to 1 after the draw to leave later
            // line drawing unaffected.
            GL.LineWidth(Thickness);
            _model.Draw();
            GL.LineWidth(1.0f);
            ShaderProgram.Disable();
        }

    }
}
