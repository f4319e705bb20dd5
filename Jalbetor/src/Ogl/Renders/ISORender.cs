/*
 * Draws the mesh held by a Polygonizer in one colour. The polygonizer is created in the
 * constructor, initialised together with the iso shader in Init, and disposed with this renderer.
 * Draw binds the shader, passes the polygonizer model's matrix times the camera view, the
 * projection and the BoundStart/BoundEnd range, then draws that model. Color reaches the shader
 * only in Init.
 */
using System.Drawing;
using Android.Content;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Compute;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Renders
{
    
    public class ISORender : RenderObject
    {
        private ShaderProgram _program;
        private readonly Polygonizer _polygonizer;
        
        public Color Color { get; set; } = Color.Blue;
        
        public ISORender(Context context) : base(context)
        {
            _polygonizer = new Polygonizer(Context);
        }


        public Polygonizer Processor => _polygonizer;
        

        public float BoundStart { get; set; }
        public float BoundEnd { get; set; }


        public override void Init()
        {
            base.Init();
            // The polygonizer is set up before the shader, and on every Init, so its model exists
            // when Draw reads Polygonizer.Model.
            _polygonizer.Init();
            
            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("3d/iso.vert"), ShaderSource("3d/iso.frag"));
            _program.Enable();
            _program.SetUniform("u_color", Color);
            ShaderProgram.Disable();
        }


        public override void Dispose()
        {
            _program?.Dispose();
            _polygonizer?.Dispose();
        }


        public void Draw(Camera camera)
        {
            GL.Disable(EnableCap.CullFace);
            _program.Enable();
            _program.SetUniform("u_view", _polygonizer.Model.ModelMatrix * camera.View);
            _program.SetUniform("u_projection", camera.Projection);
            // The bounds are sent on every draw, so changing BoundStart or BoundEnd takes effect
            // on the next frame without calling Init again.
            _program.SetUniform("u_boundStart", BoundStart);
            _program.SetUniform("u_boundEnd", BoundEnd);
            _polygonizer.Model.Draw();
            ShaderProgram.Disable();
        }
    }

}
