/*
 * Wraps one GL 3D texture object holding RGBA bytes. The constructor generates the name, and
 * CreateFromPixels sets filtering and wrapping on all three axes, then allocates and fills level
 * 0. Update overwrites the whole volume in place, and Enable and Disable bind and unbind the
 * Texture3D target of the active unit. StorageTexture3D builds on the ID, the size fields and the
 * binding.
 */
using CoreLibrary.Classes;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Textures
{
    public class Texture3D
    {
        public Texture3D()
        {
            // Creates an ID for the texture on the GPU
            ID = GL.GenTexture();
        }
        
        public int ID { get; protected set; }
        public int Width { get; set; } = 1;
        public int Height { get; set; } = 1;
        public int Depth { get; set; } = 1;
        
        
        public void Enable()
        {
            GL.BindTexture(TextureTarget.Texture3D, ID);
        }

        /// <summary>
        /// Writes the full volume from the recorded size. data must hold Width × Height × Depth × 4
        /// bytes, so 64 × 64 × 64 needs 1,048,576.
        /// </summary>
        public void Update(byte[] data)
        {
            Enable();
            GL.TexSubImage3D(TextureTarget3D.Texture3D, 0, 0, 0, 0, Width, Height, Depth, PixelFormat.Rgba, PixelType.UnsignedByte, data);
            Disable();
        }
        
        public void Dispose()
        {
            if (ID >= 0)
                GL.DeleteTexture(ID);
        }
        
        public static void GenerateMipmap()
        {
            GL.GenerateMipmap(TextureTarget.Texture3D);
        }
        
        /// <summary>
        /// Unbinds any 3D texture on the active unit, not only this one.
        /// </summary>
        public static void Disable()
        {
            GL.BindTexture(TextureTarget.Texture3D, 0);
        }

        public static Texture3D CreateFromPixels(int width, int height, int depth, byte[] pixels,
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear)
        {
            Texture3D texture = new Texture3D();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMinFilter, (int) minFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMagFilter, (int) magFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapS, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapT, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapR, (int) wrapMode);
            texture.Width = width;
            texture.Height = height;
            texture.Depth = depth;
            // Allocates and fills level 0 in one call. Unlike TexStorage3D, this storage can be
            // reallocated later at another size.
            GL.TexImage3D(TextureTarget3D.Texture3D, 0, TextureComponentCount.Rgba, texture.Width, texture.Height, texture.Depth, 0, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            Disable();
            return texture;
        }
    }
}
