/*
 * Owns an off-screen render target: a framebuffer with an edge-clamped, linearly filtered color
 * texture and a depth renderbuffer of the same size. The constructor goes through SetSize, which
 * raises the size to at least 1x1 and rebuilds everything through Init only when the size actually
 * changes. Width and Height start at -1, so the first call always builds. Enable binds the
 * framebuffer and sets the viewport to its size. Disable returns to the default framebuffer and,
 * by default, regenerates the texture's mipmaps.
 */
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Buffers
{
    public class FrameBufferObject
    {
        private int _id;

        public int Width { get; private set; } = -1;

        public int Height { get; private set; } = -1;

        public FrameBufferObject(int width, int height)
        {
            SetSize(width, height);
        }

        public int ID { get => _id; }

        public Textures.Texture Texture { get; private set; }

        public DepthBuffer Buffer { get; private set; }

        public void Init()
        {
            // Releases any earlier framebuffer, texture and renderbuffer first, so a resize
            // replaces them rather than adding more.
            Dispose();

            GL.GenFramebuffers(1, out _id);
            // The framebuffer is bound before the attachments are made, because
            // FramebufferTexture2D and FramebufferRenderbuffer act on whichever framebuffer is
            // currently bound.
            Enable();

            Texture = Textures.Texture.CreateEmpty(Width, Height, TextureWrapMode.ClampToEdge, 
                TextureMinFilter.Linear, TextureMagFilter.Linear);
            Texture.Enable();

            Buffer = DepthBuffer.CreateEmpty(Width, Height);
            Buffer.Enable();
            
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0,
                TextureTarget.Texture2D, Texture.ID, 0);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment,
                RenderbufferTarget.Renderbuffer, Buffer.ID);

            Textures.Texture.Disable();
            Buffer.Disable();
            Disable(true);
        }

        public void SetSize(int width, int height)
        {
            // Sizes below 1 are raised to 1. For example, SetSize(0, 300) becomes 1x300.
            if (height < 1) { height = 1; }
            if (width < 1) { width = 1; }

            if (Width != width || Height != height)
            {
                Width = width;
                Height = height;
                Init();
            }
        }

        public void Enable()
        {
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _id);
            GL.Viewport(0, 0, Width, Height);
        }

        public void Disable(bool mipmaps = true)
        {
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

            if (mipmaps)
            {
                Texture.Enable();
                Textures.Texture.GenerateMipmap();
                Textures.Texture.Disable();
            }
        }

        public void Dispose()
        {
            if (_id > 0)
            {
                GL.DeleteFramebuffers(1, ref _id);
            }

            Texture?.Dispose();
            Buffer?.Dispose();
        }
    }
}
