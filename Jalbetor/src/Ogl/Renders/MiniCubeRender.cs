/*
 * Draws a textured box model with back-face culling. Init creates the shader program and loads the
 * texture from a drawable resource, and must run before Draw. Draw binds both to texture unit 0,
 * sets the model-view and projection uniforms, and then unbinds them. Size reads and resizes the
 * owned model.
 */
using Android.Content;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Renders
{
	public class MiniCubeRender : RenderObject
	{
	    private ShaderProgram _program;
		private Texture _texture;
		private readonly MiniCubeModel _model;
		

		public MiniCubeRender(Context context, float width, float height, float depth) : base(context)
		{
		    _model = new MiniCubeModel(width, height, depth);
		}

	    public MiniCubeRender(Context context) : this(context, 1f, 1f, 1f) { }

		public Vector3 Size
		{
		    get => _model.Size;
		    // Resizes the existing model rather than creating a new one.
		    set => _model.SetSize(value.X, value.Y, value.Z);
		}

	    public MiniCubeModel Model => _model;


	    public override void Init()
		{
			base.Init();
		    // Releases any earlier program and texture so Init can be called again.
		    _program?.Dispose();
		    _program = ShaderProgram.Create(ShaderSource("3d/texture_solid.vert"), ShaderSource("3d/texture_solid.frag"));
		    _texture?.Dispose();
		    _texture = Texture.CreateFromResource(Context.Resources, Resource.Drawable.kot800, OpenTK.Graphics.ES31.TextureWrapMode.ClampToEdge, OpenTK.Graphics.ES31.TextureMinFilter.Linear, OpenTK.Graphics.ES31.TextureMagFilter.Linear, true);
		}

       public override void Dispose()
       {
           _program?.Dispose();
           _texture?.Dispose();
           _model?.Dispose();
       }

       public void Draw(Camera camera)
       {
           GL.Enable(EnableCap.CullFace);
           GL.CullFace(CullFaceMode.Back);

           _program.Enable();
           // The shader receives model and view combined as one matrix.
           _program.SetUniform("u_view", _model.ModelMatrix * camera.View);
           _program.SetUniform("u_projection", camera.Projection);

           GL.ActiveTexture(TextureUnit.Texture0);
           _texture.Enable();
           _program.SetUniform("u_texture", 0);

           _model.Draw();

           // Unbinding stops later renderers from inheriting this texture and program.
           Texture.Disable();
           ShaderProgram.Disable();
       }
    
	}
}
