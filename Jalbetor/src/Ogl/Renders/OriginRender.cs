/*
 * Draws an origin marker made of three arrows along X, Y and Z, colored blue, green and red, each
 * with a letter plane near its tip. The constructor only builds the arrow and letter lists; Init
 * must run before Draw, because it creates the shader, builds arrow geometry at length _size,
 * renders each letter to a texture and places its plane. Draw sets the projection once, draws
 * every arrow with its own view and color, then reorders the letters by eye distance and draws
 * them through the shared TextureRender. Dispose releases the shader, the texture renderer, the
 * letter textures and all models.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.Content;
using Android.Graphics;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;
using Color = System.Drawing.Color;
using Camera = Jalbetor.Ogl.Cameras.Camera;

namespace Jalbetor.Ogl.Renders
{
    /// <summary>
    /// Draws three colored origin arrows plus camera-facing axis letters.
    /// </summary>
    public class OriginRender : RenderObject
    {
        /// <summary>
        /// Letter height as a fraction of the arrow length.
        /// </summary>
        private const float PLANE_SIZE = 0.3f;

        /// <summary>
        /// Letter plane and its texture; Offset is measured in letter heights from the arrow tip
        /// along Dir.
        /// </summary>
        private class TextObject
        {
            public TextTexture Texture { get; set; }
            public PlaneModel Model { get; set; }
            public Vector3 Dir { get; set; } = Vector3.Zero;
            public Vector3 Offset { get; set; } = Vector3.Zero;
            public string Text { get; set; } = "";
        }

        /// <summary>
        /// Dir is passed to ArrowModel.Create and Color becomes the u_color uniform.
        /// </summary>
        private class ArrowObject
        {
            public ArrowModel Model { get; set; }
            public Color Color { get; set; } = Color.Transparent;
            public Vector3 Dir { get; set; } = Vector3.Zero;
        }

        private ShaderProgram _program;
        private readonly TextureRender _texRender;
        private readonly List<TextObject> _texts = new List<TextObject>();
        private readonly List<ArrowObject> _arrows = new List<ArrowObject>();
        private readonly Paint _textPaint;
        /// <summary>
        /// Arrow length in world units, which also sets the letter height, as p = PLANE_SIZE *
        /// _size.
        /// </summary>
        private readonly float _size;

        public OriginRender(Context context, float size = 1f) : base(context)
        {
            _size = size;
            _textPaint = TextTexture.CreatePaint(30, true);
            _texRender = new TextureRender(Context);
            _arrows.Clear();
            _arrows.Add(new ArrowObject { Dir = Vector3.UnitX, Color = Color.Blue, Model = new ArrowModel() });
            _arrows.Add(new ArrowObject { Dir = Vector3.UnitY, Color = Color.Green, Model = new ArrowModel() });
            _arrows.Add(new ArrowObject { Dir = Vector3.UnitZ, Color = Color.Red, Model = new ArrowModel() });
            _texts.Clear();
            // With p = 0.3, the offset (-0.5, 1, 0) moves the X letter 0.15 back along X and 0.3
            // above the tip.
            _texts.Add(new TextObject { Offset = new Vector3(-0.5f, 1f, 0f), Dir = Vector3.UnitX, Text = "X", Model = new PlaneModel { LookToCamera = true } });
            // The Y arrow is labelled "Z" and the Z arrow "Y", so the letters follow the data axes
            // rather than the GL axes.
            _texts.Add(new TextObject { Offset = new Vector3(1f, -0.5f, 0f), Dir = Vector3.UnitY, Text = "Z", Model = new PlaneModel { LookToCamera = true } });
            _texts.Add(new TextObject { Offset = new Vector3(0f, 1f, -0.5f), Dir = Vector3.UnitZ, Text = "Y", Model = new PlaneModel { LookToCamera = true } });
        }

        public float Size => _size;

        /// <summary>
        /// Recreates the shader, textures and arrow geometry; call again after the GL context is
        /// lost.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The default size of 1 gives letters 0.3 units high.
            float p = PLANE_SIZE * _size;

            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("3d/color_solid.vert"), ShaderSource("3d/color_solid.frag"));

            _texRender.Init();
            foreach (ArrowObject arrow in _arrows)
            {
                arrow.Model.Create(arrow.Dir, _size);
            }
            foreach (TextObject text in _texts)
            {
                // A repeated Init releases the old texture before creating a new one.
                text.Texture?.Dispose();
                text.Texture = TextTexture.CreateFromText(text.Text, _textPaint, TextureWrapMode.Repeat, TextureMinFilter.Nearest, TextureMagFilter.Linear);
                // Width follows the texture's aspect ratio: a 40 by 60 pixel texture gives a 0.2
                // by 0.3 plane when p is 0.3.
                text.Model.SetSize(p * text.Texture.Width / text.Texture.Height, p);
                // Each letter sits at its arrow tip, shifted by an offset measured in letter
                // heights.
                text.Model.ModelMatrix = Matrix4.CreateTranslation(text.Dir * _size + text.Offset * p);
            }
        }

        public override void Dispose()
        {
            _program?.Dispose();
            _texRender?.Dispose();
            foreach (TextObject text in _texts)
            {
                text.Texture?.Dispose();
                text.Model?.Dispose();
            }
            foreach (ArrowObject arrow in _arrows)
            {
                arrow.Model?.Dispose();
            }
        }

        /// <summary>
        /// Arrows are drawn opaque with back-face culling first; the letters are then sorted
        /// far-to-near and drawn without culling for blending.
        /// </summary>
        public void Draw(Camera camera)
        {
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back);

            _program.Enable();
            // The projection is the same for all arrows, so it is set once; u_view is rebuilt for
            // each arrow from its model matrix times the camera view.
            _program.SetUniform("u_projection", camera.Projection);
            foreach (ArrowObject arrow in _arrows)
            {
                _program.SetUniform("u_view", arrow.Model.ModelMatrix * camera.View);
                _program.SetUniform("u_color", arrow.Color);
                arrow.Model.Draw();
            }


            GL.Disable(EnableCap.CullFace);
            // The sort reorders _texts in place, so the new order carries over to the next frame;
            // farther letters come first so nearer ones blend over them.
            _texts.Sort((t1, t2) =>
            {
                float d1 = camera.WorldToEyeCoordinates(t1.Model.ModelMatrix).Length;
                float d2 = camera.WorldToEyeCoordinates(t2.Model.ModelMatrix).Length;
                return d2.CompareTo(d1);
            });
            foreach (TextObject text in _texts)
            {
                // Texture is only created in Init, so Draw needs Init to have run first.
                _texRender.Draw(text.Texture, text.Model, camera);
            }
        }
    }
}
