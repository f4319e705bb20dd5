/*
 * Extends the 3D store with read-back passes that cut 2D planes out of the texture into storage
 * buffers. Init compiles one slice shader four times with different defines. The B variants write
 * a width×height plane into _outputBBuffer, and the C variants write a width×depth plane into
 * _outputCBuffer, each either for one index or for a start–end range. ReallocateBuffer and
 * ClearBuffers extend the base versions, so the output buffers are sized and zeroed together with
 * the texture. The Process methods return null until AddData has written data after the last
 * reallocation or clear.
 */
using Android.Content;
using Jalbetor.Classes;
using Jalbetor.Ogl.Buffers;
using Jalbetor.Ogl.Textures;
using Jalbetor.Utils;
using OpenTK.Graphics.ES31;
using System;

namespace Jalbetor.Ogl.Compute
{
    public class VolumeStore2D : VolumeStore
    {
        private StorageBufferObject _outputBBuffer;
        private StorageBufferObject _outputCBuffer;

        private ShaderProgram _programBSlice;
        private ShaderProgram _programBRange;
        private ShaderProgram _programCSlice;
        private ShaderProgram _programCRange;

        public VolumeStore2D(Context context) : base(context) { }


        public override void Init()
        {
            base.Init();

            // bs
            var bssource = "#define BSCAN\n";
            bssource += ShaderSource("tex3d/slice.comp");
            _programBSlice?.Dispose();
            // The B programs use the base 32×2 local size; the C programs below use 32×1 because
            // their y dispatch walks the depth, one slice per group.
            _programBSlice = ShaderProgram.Create(bssource, GROUP_SIZE_X, GROUP_SIZE_Y, 1);

            // br
            var brsource = "#define BSCAN\n";
            brsource += "#define RANGE\n";
            brsource += ShaderSource("tex3d/slice.comp");
            _programBRange?.Dispose();
            _programBRange = ShaderProgram.Create(brsource, GROUP_SIZE_X, GROUP_SIZE_Y, 1);

            // cs
            var cssource = "#define CSCAN\n";
            cssource += ShaderSource("tex3d/slice.comp");
            _programCSlice?.Dispose();
            _programCSlice = ShaderProgram.Create(cssource, GROUP_SIZE_X, 1, 1);

            // cr
            var crsource = "#define CSCAN\n";
            crsource += "#define RANGE\n";
            crsource += ShaderSource("tex3d/slice.comp");
            _programCRange?.Dispose();
            _programCRange = ShaderProgram.Create(crsource, GROUP_SIZE_X, 1, 1);
        }

        public override void Dispose()
        {
            _programBSlice?.Dispose();
            _programBRange?.Dispose();
            _programCSlice?.Dispose();
            _programCRange?.Dispose();

            _outputBBuffer?.Dispose();
            _outputCBuffer?.Dispose();

            // The base Dispose runs last; it frees the shared programs and texture and resets the
            // flags.
            base.Dispose();
        }


        public StorageBufferObject ProcessBSlice(int index, int offset = 0)
        {
            return RunBProgram(_programBSlice, () =>
            {
                _programBSlice.SetUniform("u_sliceOffset", offset);
                _programBSlice.SetUniform("u_sliceIndex", index);
            });
        }

        public StorageBufferObject ProcessBRange(int startIndex, int endIndex, int offset = 0)
        {
            return RunBProgram(_programBRange, () =>
            {
                _programBRange.SetUniform("u_sliceOffset", offset);
                _programBRange.SetUniform("u_startIndex", startIndex);
                _programBRange.SetUniform("u_endIndex", endIndex);
            });
        }

        public StorageBufferObject ProcessCSlice(int index, int offset = 0)
        {
            return RunCProgram(_programCSlice, () =>
            {
                _programCSlice.SetUniform("u_sliceIndex", index);
            });
        }

        public StorageBufferObject ProcessCRange(int startIndex, int endIndex, int offset = 0)
        {
            return RunCProgram(_programCRange, () =>
            {
                _programCRange.SetUniform("u_startIndex", startIndex);
                _programCRange.SetUniform("u_endIndex", endIndex);
            });
        }



        protected override void ReallocateBuffer()
        {
            // The base call replaces the texture and sets the flags first. The output buffers then
            // get the same mode-dependent sizes: 512×400 gives a B buffer of 512·400·4 = 819200
            // bytes and, outside Map mode, a C buffer of 512·41·4 = 83968 bytes.
            base.ReallocateBuffer();

            int width, height, depth;
            if (AppSettings.Mode == ModeOption.Map)
            {
                var map = MainApplication.CurrentMap;
                width = map.Config.TextureWidth;
                height = map.Config.TextureHeight;
                depth = map.Config.TextureDepth;
            }
            else
            {
                width = SaftConfig.ImageWidth;
                height = SaftConfig.ImageHeight;
                depth = 41;
            }

            _outputBBuffer?.Dispose();
            _outputBBuffer = StorageBufferObject.CreateEmpty(width * height * sizeof(float), BufferUsage.DynamicCopy);

            _outputCBuffer?.Dispose();
            _outputCBuffer = StorageBufferObject.CreateEmpty(width * depth * sizeof(float), BufferUsage.DynamicCopy);
        }

        protected override void ClearBuffers()
        {
            base.ClearBuffers();

            // Uploads a new zero-filled array of Size/4 floats, so the buffers read as zero; the
            // null checks cover a clear requested before any reallocation.
            _outputBBuffer?.Update(new float[_outputBBuffer.Size / sizeof(float)]);
            _outputCBuffer?.Update(new float[_outputCBuffer.Size / sizeof(float)]);
        }




        private StorageBufferObject RunBProgram(ShaderProgram program, Action uniformInit)
        {
            // A pending clear is also done here; because clearing marks the store empty, the call
            // then returns null until AddData is called again.
            if (MakeBuffersClean)
                ClearBuffers();

            // Null is also returned while a reallocation is pending, because StoreBuffer and the
            // output buffers may not exist yet or may still have the old size.
            if (MakeBuffersDirty || IsBufferEmpty)
                return null;

            int width, height;
            if (AppSettings.Mode == ModeOption.Map)
            {
                var map = MainApplication.CurrentMap;
                width = map.Config.TextureWidth;
                height = map.Config.TextureHeight;
            }
            else
            {
                width = SaftConfig.ImageWidth;
                height = SaftConfig.ImageHeight;
            }

            program.Enable();

            program.SetUniform("u_dataWidth", width);
            // The caller's uniforms are set after Enable and after u_dataWidth, the same order
            // that AddData uses for its own uniforms.
            uniformInit?.Invoke();

            StoreBuffer.EnableBinding(0, StorageTexture3D.Access.ReadOnly);
            _outputBBuffer.EnableBinding(1);

            // Covers the plane in 32×2 tiles with a single z layer; 512×400, for example, gives
            // 16×200×1 groups.
            GL.DispatchCompute(
                width / GROUP_SIZE_X,
                height / GROUP_SIZE_Y,
                1);

            // Later readers of the output storage buffer, and later texture fetches, see the
            // shader's writes.
            GL.MemoryBarrier(MemoryBarrierMask.TextureFetchBarrierBit |
                             MemoryBarrierMask.ShaderStorageBarrierBit);        // for next access

            return _outputBBuffer;
        }

        private StorageBufferObject RunCProgram(ShaderProgram program, Action uniformInit)
        {
            if (MakeBuffersClean)
                ClearBuffers();

            if (MakeBuffersDirty || IsBufferEmpty)
                return null;

            int width, depth;
            if (AppSettings.Mode == ModeOption.Map)
            {
                var map = MainApplication.CurrentMap;
                width = map.Config.TextureWidth;
                depth = map.Config.TextureDepth;
            }
            else
            {
                width = SaftConfig.ImageWidth;
                depth = 41;
            }

            program.Enable();

            program.SetUniform("u_dataWidth", width);
            uniformInit?.Invoke();

            StoreBuffer.EnableBinding(0, StorageTexture3D.Access.ReadOnly);
            _outputCBuffer.EnableBinding(1);

            // x covers the width in groups of 32 and y takes one group per depth slice; 512 wide
            // and 41 deep gives 16×41×1 groups.
            GL.DispatchCompute(
                width / GROUP_SIZE_X,
                depth,
                1);

            GL.MemoryBarrier(MemoryBarrierMask.TextureFetchBarrierBit |
                             MemoryBarrierMask.ShaderStorageBarrierBit);

            return _outputCBuffer;
        }
    }
}
