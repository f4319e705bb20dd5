/*
 * Wraps one OpenGL ES renderbuffer that is used as a 16-bit depth attachment. The constructor only
 * generates the handle. CreateEmpty binds it, allocates storage for the given size, records Width
 * and Height, and unbinds it again. Enable and Disable bind the renderbuffer target to this handle
 * or to zero.
 */
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Buffers
{
    public class DepthBuffer
    {
        public int Width { get; set; } = 1;

        public int Height { get; set; } = 1;

        public DepthBuffer()
        {
            GL.GenRenderbuffers(1, out var id);
            ID = id;
        }

        public int ID { get; private set; }

        public void Enable()
        {
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, ID);
        }

        public void Disable()
        {
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        }

        public void Dispose()
        {
            if (ID < 0) { return; }

            // DeleteRenderbuffers takes its argument by ref, which a property cannot supply, so a
            // local copy is passed and then assigned back.
            var tmpId = ID;
            GL.DeleteRenderbuffers(1, ref tmpId);
            ID = tmpId;
        }

        public static DepthBuffer CreateEmpty(int width, int height)
        {
            var result = new DepthBuffer();
            result.Enable();
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer,
                RenderbufferInternalFormat.DepthComponent16, width, height);
            result.Width = width;
            result.Height = height;
            result.Disable();
            return result;
        }
    }
}
