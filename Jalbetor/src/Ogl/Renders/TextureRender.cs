/*
 * Draws a textured surface model through one shader with an optional tint, white by default. Draw
 * turns models that LookToCamera into billboards by prefixing the camera's inverted view rotation.
 * DrawAsPlain disables depth testing and culling and suppresses billboarding for that call, as
 * screen overlays need.
 */
using System.Drawing;
using Android.Content;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Renders
{
    public class TextureRender : RenderObject
    {
        private ShaderProgram _program;
        /// <summary>
        /// True only during DrawAsPlain, where it suppresses billboarding.
        /// </summary>
        private bool _plain;

        public TextureRender(Context context) : base(context) { }

        public override void Init()
        {
            base.Init();
            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("tex.vert"), ShaderSource("tex.frag"));
        }

        public override void Dispose()
        {
            _program?.Dispose();
        }

        public void Draw(Texture texture, SingleSurfaceModel model, Camera camera, Color? tint = null)
        {
            Matrix4 modelMatrix = model.ModelMatrix;
            if (!_plain && model.LookToCamera)
            {
                Matrix4 invView = camera.ViewInverted;
                // Keeps only the rotation of the inverted view by clearing its translation and
                // projective parts, so the model faces the camera but stays at its own position.
                invView.M14 = 0; invView.M24 = 0; invView.M34 = 0; invView.M44 = 1;
                invView.M41 = 0; invView.M42 = 0; invView.M43 = 0;
                modelMatrix = invView * modelMatrix;
            }

            _program.Enable();
            _program.SetUniform("u_view", modelMatrix * camera.View);
            _program.SetUniform("u_projection", camera.Projection);
            _program.SetUniform("u_tint", tint ?? Color.White);

            GL.ActiveTexture(TextureUnit.Texture0);
            texture.Enable();
            _program.SetUniform("u_texture", 0);

            model.Draw();

            Texture.Disable();
            ShaderProgram.Disable();
        }

        public void DrawAsPlain(Texture texture, SingleSurfaceModel model, Camera camera, Color? tint = null)
        {
            // These states stay disabled afterwards; a later renderer that needs them must enable
            // them itself, as MiniCubeRender does for culling.
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.CullFace);

            _plain = true;
            Draw(texture, model, camera, tint);
            // Reset so later Draw calls billboard normally.
            _plain = false;
        }
    }
}
