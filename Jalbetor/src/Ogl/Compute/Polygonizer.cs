using System;
using Android.Content;
using Jalbetor.Classes;
using Jalbetor.Ogl.Models;
using Jalbetor.Ogl.Textures;
using OpenTK;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Compute
{
    /// <summary>
    /// Builds the iso-surface of the 3D store on the GPU: one invocation per voxel cell writes the
    /// cell's triangles (position and normal per vertex) into the model's vertex buffer and counts
    /// them in its indirect draw command, so the surface is drawn without a read-back.
    /// </summary>
    public class Polygonizer : ComputeObject
    {
        private const int GROUP_SIZE = 4;
        private const int MAX_TRIANGLES = 1 << 18;

        private ShaderProgram _program;
        private Vector3 _dataSize = Vector3.One;
        private Vector3 _realSize = Vector3.One;

        public Polygonizer(Context context) : base(context)
        {
            Model = new TrianglesModel { UseIndirectRendering = true };
        }

        public TrianglesModel Model { get; }

        public override void Init()
        {
            base.Init();

            _program?.Dispose();
            _program = ShaderProgram.Create(ShaderSource("3d/polygonize.comp"), GROUP_SIZE, GROUP_SIZE, GROUP_SIZE);
        }

        public override void Dispose()
        {
            _program?.Dispose();
            Model.Dispose();
        }

        /// <summary>
        /// Sizes the surface for a store of dataSize voxels drawn in a box of realSize centred on
        /// the origin.
        /// </summary>
        public void CreateModel(Vector3 dataSize, Vector3 realSize)
        {
            _dataSize = dataSize;
            _realSize = realSize;
            Model.Create(MAX_TRIANGLES * 3 * 6);
            Model.ResetIndirect();
        }

        /// <summary>
        /// The iso level is VolumeLevel percent of the displayed range, so it follows the colour
        /// gain as the MIP view does.
        /// </summary>
        public void Process(StorageTexture3D volume, VolumeConfig cfg3d, SaftConfig cfg)
        {
            if (volume == null)
                return;

            var gain = (float)CoreLibrary.Utils.MathHelper.GetCalculatedGain(cfg.ColorGain);
            Model.ResetIndirect();

            _program.Enable();
            _program.SetUniform("u_level", cfg3d.VolumeLevel / 100f / gain);
            _program.SetUniform("u_dataSize", _dataSize);
            _program.SetUniform("u_realSize", _realSize);
            _program.SetUniform("u_maxVertices", MAX_TRIANGLES * 3);

            volume.EnableBinding(0, StorageTexture3D.Access.ReadOnly);
            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, 1, Model.IndirectBufferId);
            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, 2, Model.BufferId);

            GL.DispatchCompute(
                (int)Math.Ceiling(_dataSize.X / GROUP_SIZE),
                (int)Math.Ceiling(_dataSize.Y / GROUP_SIZE),
                (int)Math.Ceiling(_dataSize.Z / GROUP_SIZE));

            GL.MemoryBarrier(MemoryBarrierMask.VertexAttribArrayBarrierBit | MemoryBarrierMask.CommandBarrierBit |
                             MemoryBarrierMask.BufferUpdateBarrierBit);

            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, 1, 0);
            GL.BindBufferBase(BufferRangeTarget.ShaderStorageBuffer, 2, 0);
            ShaderProgram.Disable();
        }
    }
}
