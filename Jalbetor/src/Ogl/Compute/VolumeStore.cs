/*
 * Keeps a single-channel float (R32) 3D texture on the GPU and fills it with compute shaders:
 * AddData writes one input storage buffer into it at given x and z offsets, and a clear shader
 * zeroes it. Three flags shared with subclasses schedule the work lazily. MakeBuffersDirty asks
 * for a new texture, MakeBuffersClean asks for a zeroing pass, and IsBufferEmpty records that
 * nothing has been added since the last reallocation or clear. Init must run before AddData
 * because it builds both shader programs; the texture itself is created by AddData whenever a
 * reallocation is pending.
 */
using Android.Content;
using CoreLibrary.Utils;
using Jalbetor.Classes;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Textures;
using Jalbetor.Utils;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute
{
    public class VolumeStore : ComputeObject
    {
        /// <summary>
        /// Passed to ShaderProgram.Create as the local work-group size, and used to divide every
        /// dispatch count; a 512×400 image, for example, gives 16×200 groups.
        /// </summary>
        protected const int GROUP_SIZE_X = 32;
        protected const int GROUP_SIZE_Y = 2;

        private ShaderProgram _programAdd;
        private ShaderProgram _programClear;

        protected bool MakeBuffersDirty = true;
        protected bool MakeBuffersClean = true;
        protected bool IsBufferEmpty = true;

        public VolumeStore(Context context) : base(context) { }


        public StorageTexture3D StoreBuffer { get; private set; }

        public override void Init()
        {
            base.Init();

            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;

            // add
            var source = $"#define DATA_WIDTH {width}\n";
            source += $"#define DATA_LENGTH {width * height}\n";
            source += ShaderSource("tex3d/add.comp");
            _programAdd?.Dispose();
            _programAdd = ShaderProgram.Create(source, GROUP_SIZE_X, GROUP_SIZE_Y, 1);

            // clr
            _programClear?.Dispose();
            _programClear = ShaderProgram.Create(ShaderSource("tex3d/clear.comp"), GROUP_SIZE_X, GROUP_SIZE_Y, 1);

            // Reset so that the next AddData allocates and zeroes a fresh texture for the newly
            // built programs.
            MakeBuffersDirty = true;
            MakeBuffersClean = true;
            IsBufferEmpty = true;
        }

        public override void Dispose()
        {
            _programAdd?.Dispose();
            _programClear?.Dispose();

            StoreBuffer?.Dispose();

            MakeBuffersDirty = true;
            MakeBuffersClean = true;
            IsBufferEmpty = true;
        }


        public void MarkBuffersDirty()
        {
            MakeBuffersDirty = true;
        }

        public void MarkBuffersClean()
        {
            MakeBuffersClean = true;
        }

        public void AddData(StorageBufferObject buffer, int xOffset = 0, int zOffset = 0, bool mip = true)
        {
            if (MakeBuffersDirty)
                ReallocateBuffer();

            if (MakeBuffersClean)
                ClearBuffers();

            var cfg = MainApplication.CurrentConfig;
            var width = SaftConfig.ImageWidth;
            var height = SaftConfig.ImageHeight;
            var depth = cfg.SliceCount;

            _programAdd.Enable();
            _programAdd.SetUniform("u_xOffset", xOffset);
            _programAdd.SetUniform("u_zOffset", zOffset);
            _programAdd.SetUniform("u_mip", mip ? 1 : 0);

            StoreBuffer.EnableBinding(0, StorageTexture3D.Access.ReadWrite);
            buffer.EnableBinding(1);

            // The z dispatch is one group layer per slice of the current SliceCount, while x and y
            // cover the image in GROUP_SIZE tiles.
            GL.DispatchCompute(
                width / GROUP_SIZE_X,
                height / GROUP_SIZE_Y,
                depth);

            // Texture fetches, image loads and stores, and texture updates issued after this point
            // see the add pass's writes, including the slice passes in VolumeStore2D.
            GL.MemoryBarrier(MemoryBarrierMask.TextureFetchBarrierBit |
                             MemoryBarrierMask.ShaderImageAccessBarrierBit |
                             MemoryBarrierMask.TextureUpdateBarrierBit);

            IsBufferEmpty = false;
        }



        protected virtual void ReallocateBuffer()
        {
            // In Map mode the size comes from the current map; otherwise it is the image size with
            // a fixed depth of 41, the value of SaftConfig.MATRIX_MAX_SLICE_COUNT.
            int width, height, depth;
            if (AppSettings.Mode == ModeOption.Map)
            {
                var cfg = MainApplication.CurrentMap.Config;
                width = cfg.TextureWidth;
                height = cfg.TextureHeight;
                depth = cfg.TextureDepth;
            }
            else
            {
                width = SaftConfig.ImageWidth;
                height = SaftConfig.ImageHeight;
                depth = 41;
            }

            StoreBuffer?.Dispose();
            StoreBuffer = StorageTexture3D.CreateEmpty(width, height, depth, StorageTexture3D.SizeFormat.R32,
                TextureMinFilter.Nearest, TextureMagFilter.Nearest, TextureWrapMode.ClampToEdge);

            MakeBuffersDirty = false;
            MakeBuffersClean = true;
            IsBufferEmpty = true;
        }

        protected virtual void ClearBuffers()
        {
            // Before the first reallocation StoreBuffer is null, so only the flags change, and
            // they still mark the store empty.
            if (StoreBuffer != null)
            {
                _programClear.Enable();
                StoreBuffer.EnableBinding(0, StorageTexture3D.Access.WriteOnly);

                GL.DispatchCompute(
                    StoreBuffer.Width / GROUP_SIZE_X,
                    StoreBuffer.Height / GROUP_SIZE_Y,
                    StoreBuffer.Depth);

                GL.MemoryBarrier(MemoryBarrierMask.ShaderImageAccessBarrierBit |
                                 MemoryBarrierMask.TextureUpdateBarrierBit);
            }

            MakeBuffersClean = false;
            IsBufferEmpty = true;
        }
    }
}
