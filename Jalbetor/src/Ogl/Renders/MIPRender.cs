/*
 * Draws a 3D data volume on the GPU by drawing a cube with the mip shaders, feeding them a 3D data
 * texture and a colour-table texture. Init sizes the cube from RealSize, compiles the shaders and
 * builds a 256-entry colour strip from SaftConfig.COLOR_TABLE. Draw shrinks the cube's depth to
 * the BoundStart–BoundEnd slab, then sends the sizes, camera correction, ray step, threshold, gain
 * and offsets as uniforms. The data sits on texture unit 0 and the colour table on unit 1, and
 * back faces are culled. Init must run before Draw, and again after RealSize changes so the cube's
 * initial size matches.
 */
using Android.Content;
using CoreLibrary.Classes;
using CoreLibrary.Utils;
using Jalbetor.Ogl.Cameras;
using Jalbetor.Ogl.Compute;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Renders
{
    // MIP 渲染 (GPU)
    public class MIPRender : RenderObject
    {
        private ShaderProgram _program;
        private readonly CubeModel2 _model;
        private Texture _spectrum;
        
        public Vector3 RealSize { get; set; } = Vector3.One;
        public Vector3 DataSize { get; set; } = Vector3.One;
        public Vector3 CameraPosition { get; set; } = Vector3.Zero;
        public float RayStep { get; set; } = 1.0f;

        public MIPRender(Context context) : base(context)
        {
            _model = new CubeModel2();
        }

        public float BoundStart { get; set; }
        public float BoundEnd { get; set; }
        public float Threshold { get; set; }
        public float Gain { get; set; }
        public int OffsetX { get; set; }
        public int OffsetZ { get; set; }

        public Model Model => _model;


        public override void Init()
        {
            base.Init();
            _model.SetSize(RealSize.X, RealSize.Y, RealSize.Z);
            string s = "";
            s += ShaderSource("3d/mip.frag");
            
            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("3d/mip.vert"), s);

            _spectrum?.Dispose();
            _spectrum = Texture.CreateFromSpectrum(Spectrum.MakeColorSpectrum(256, SaftConfig.COLOR_TABLE),
                TextureWrapMode.ClampToEdge, TextureMinFilter.Linear, TextureMagFilter.Linear);
        }
        
        
        public override void Dispose()
        {
            _program?.Dispose();
            _model?.Dispose();
            _spectrum?.Dispose();
        }


        public void Draw(StorageTexture3D dataBuffer, Camera camera)
        {
            // Shifts the camera into the box's frame. Example: RealSize (10,10,20), BoundStart 5,
            // CameraPosition zero gives (0,0,5) − (5,5,10) = (−5,−5,−5).
            Vector3 cameraCorrection = new Vector3(0, 0, BoundStart) - RealSize * 0.5f - CameraPosition;
            // Only the depth follows the bounds. With BoundStart 5 and BoundEnd 15, the cube is
            // RealSize.X × RealSize.Y × 10.
            _model.UpdateSize(RealSize.X, RealSize.Y, BoundEnd - BoundStart);
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back);
            _program.Enable();
            _program.SetUniform("u_view", _model.ModelMatrix * camera.View);
            _program.SetUniform("u_projection", camera.Projection);
            _program.SetUniform("u_boxSize", _model.Size);
            _program.SetUniform("u_realBoxSize", RealSize);
            // The shader receives the largest index on each axis. A volume of 256 samples along X
            // gives 255.
            _program.SetUniform("u_dataIndex", DataSize - Vector3.One);
            _program.SetUniform("u_cameraCorrection", cameraCorrection);
            _program.SetUniform("u_rayStep", RayStep);
            // Threshold is a percentage here. For example, 40 reaches the shader as 0.4.
            _program.SetUniform("u_threshold", Threshold / 100.0f);
            _program.SetUniform("u_gain", (float)CoreLibrary.Utils.MathHelper.GetCalculatedGain(Gain));
            _program.SetUniform("u_boundStart", BoundStart);
            _program.SetUniform("u_offsetX", OffsetX);
            _program.SetUniform("u_offsetZ", OffsetZ);
            // The data volume goes on unit 0 and the colour table on unit 1, matching the sampler
            // uniforms set to 0 and 1.
            GL.ActiveTexture(TextureUnit.Texture0);
            dataBuffer.Enable();
            _program.SetUniform("u_volumeSampler", 0);
            
            GL.ActiveTexture(TextureUnit.Texture1);
            _spectrum.Enable();
            _program.SetUniform("u_colorTable", 1);
           
            // Unit 0 is made active again before drawing, so the Disable calls below act on unit
            // 0.
            GL.ActiveTexture(TextureUnit.Texture0);
            _model.Draw();
            Texture3D.Disable();
            Textures.Texture.Disable();
            ShaderProgram.Disable();
        }
    }
}
