// Stand-in for the OpenTK ES 3.1 enums (called members only, real GL values).
using System;

namespace OpenTK.Graphics.ES31
{
    /// <summary>
    /// OpenTK's All lists every GL constant, while this one holds only these. Any other value can
    /// still be cast to it, and GL passes it on unchanged as an int.
    /// </summary>
    public enum All
    {
        None = 0,
        R16f = 0x822D,
        R32f = 0x822E,
        ReadOnly = 0x88B8,
        WriteOnly = 0x88B9,
        ReadWrite = 0x88BA,
        MaxComputeWorkGroupInvocations = 0x90EB,
    }

    [Flags]
    public enum BufferAccessMask { MapReadBit = 0x1 }

    public enum BufferRangeTarget { ShaderStorageBuffer = 0x90D2 }

    public enum BufferTarget
    {
        ArrayBuffer = 0x8892,
        ElementArrayBuffer = 0x8893,
        DrawIndirectBuffer = 0x8F3F,
        ShaderStorageBuffer = 0x90D2,
    }

    public enum BufferUsage { StaticDraw = 0x88E4, DynamicDraw = 0x88E8, DynamicCopy = 0x88EA }

    public enum BlendingFactorSrc { SrcAlpha = 0x0302 }

    public enum BlendingFactorDest { OneMinusSrcAlpha = 0x0303 }

    [Flags]
    public enum ClearBufferMask { DepthBufferBit = 0x100, ColorBufferBit = 0x4000 }

    public enum CullFaceMode { Back = 0x0405 }

    public enum DepthFunction { Lequal = 0x0203 }

    public enum DrawElementsType { UnsignedShort = 0x1403 }

    public enum EnableCap { CullFace = 0x0B44, DepthTest = 0x0B71, Blend = 0x0BE2 }

    public enum FramebufferSlot { ColorAttachment0 = 0x8CE0, DepthAttachment = 0x8D00 }

    public enum FramebufferTarget { Framebuffer = 0x8D40 }

    public enum GetIndexedPName { MaxComputeWorkGroupCount = 0x91BE, MaxComputeWorkGroupSize = 0x91BF }

    public enum GetPName
    {
        MaxTextureSize = 0x0D33,
        Max3DTextureSize = 0x8073,
        MaxShaderStorageBlockSize = 0x90DE,
    }

    [Flags]
    public enum MemoryBarrierMask
    {
        VertexAttribArrayBarrierBit = 0x1,
        TextureFetchBarrierBit = 0x8,
        ShaderImageAccessBarrierBit = 0x20,
        CommandBarrierBit = 0x40,
        TextureUpdateBarrierBit = 0x100,
        BufferUpdateBarrierBit = 0x200,
        ShaderStorageBarrierBit = 0x2000,
    }

    public enum PixelFormat { Red = 0x1903, Rgba = 0x1908 }

    public enum PixelInternalFormat { Rgba = 0x1908 }

    public enum PixelType { UnsignedByte = 0x1401, Float = 0x1406 }

    public enum PrimitiveType { Points = 0, LineStrip = 3, Triangles = 4 }

    public enum ProgramParameter { LinkStatus = 0x8B82 }

    public enum RenderbufferInternalFormat { DepthComponent16 = 0x81A5 }

    public enum RenderbufferTarget { Renderbuffer = 0x8D41 }

    public enum ShaderParameter { CompileStatus = 0x8B81, InfoLogLength = 0x8B84 }

    public enum ShaderType
    {
        FragmentShader = 0x8B30,
        VertexShader = 0x8B31,
        GeometryShader = 0x8DD9,
        ComputeShader = 0x91B9,
    }

    public enum SizedInternalFormat { R16f = 0x822D, R32f = 0x822E }

    public enum TextureComponentCount { Rgba = 0x1908 }

    public enum TextureMagFilter { Nearest = 0x2600, Linear = 0x2601 }

    public enum TextureMinFilter
    {
        Nearest = 0x2600,
        Linear = 0x2601,
    }

    public enum TextureParameterName
    {
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803,
        TextureWrapR = 0x8072,
    }

    public enum TextureTarget { Texture2D = 0x0DE1, Texture3D = 0x806F }

    public enum TextureTarget3D { Texture3D = 0x806F }

    public enum TextureUnit { Texture0 = 0x84C0, Texture1 = 0x84C1 }

    public enum TextureWrapMode { Repeat = 0x2901, ClampToEdge = 0x812F }

    public enum VertexAttribPointerType { Float = 0x1406 }
}
