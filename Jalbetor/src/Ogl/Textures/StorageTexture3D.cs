/*
 * Provides single-channel float 3D textures whose storage is allocated once with TexStorage3D,
 * which lets shaders both sample them and bind them as images. CreateEmpty and CreateFromPixels
 * set filtering and wrapping, record the size and allocate one level in R16f or R32f, and
 * CreateFromPixels also uploads the data. Update overwrites a box of texels from a float array.
 * EnableBinding and DisableBinding attach level 0 to an image unit and detach it.
 */
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Textures
{
    public class StorageTexture3D : Texture3D
    {
        /// <summary>
        /// These are the GL access modes passed through to BindImageTexture.
        /// </summary>
        public enum Access
        {
            ReadWrite = (int) All.ReadWrite,
            WriteOnly = (int) All.WriteOnly,
            ReadOnly = (int) All.ReadOnly
        }

        /// <summary>
        /// These are the sized internal formats passed to TexStorage3D.
        /// </summary>
        public enum SizeFormat
        {
            R16 = (int) All.R16f,
            R32 = (int) All.R32f
        }
        
        public void EnableBinding(int index, Access access = Access.ReadWrite)
        {
            // A negative unit means no binding, and the method returns without a GL call.
            if (index < 0)
                return;
            // Layered binding attaches every depth slice of level 0, not just one slice.
            GL.BindImageTexture(index, ID, 0, true, 0, (All) access, (All) SizedInternalFormat.R32f);
        }

        /// <summary>
        /// Negative offsets clamp to 0, and a zero or negative extent falls back to the full size.
        /// Example: Update(data, 0, 0, 4, 0, 0, 2) writes a Width × Height × 2 block starting at
        /// slice 4, so data must hold at least that many floats.
        /// </summary>
        public void Update(float[] data, int xOffset = 0, int yOffset = 0, int zOffset = 0, int dataWidth = 0, int dataHeight = 0, int dataDepth = 0)
        {
            // TexSubImage3D writes to whatever texture is bound, so this texture is bound first.
            Enable();
            GL.TexSubImage3D(TextureTarget3D.Texture3D, 0, 
                xOffset < 0? 0: xOffset, 
                yOffset < 0? 0: yOffset, 
                zOffset < 0? 0: zOffset,
                dataWidth > 0 ? dataWidth: Width, 
                dataHeight > 0 ? dataHeight : Height,
                dataDepth > 0 ? dataDepth : Depth,
                PixelFormat.Red, PixelType.Float, data);
            Disable();
        }
        
        public static StorageTexture3D CreateEmpty(
            int width, int height, int depth,
            SizeFormat format = SizeFormat.R32, 
            TextureMinFilter minFilter = TextureMinFilter.Nearest, 
            TextureMagFilter magFilter = TextureMagFilter.Nearest, 
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge)
        {
            StorageTexture3D texture = new StorageTexture3D();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMinFilter, (int) minFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMagFilter, (int) magFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapS, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapT, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapR, (int) wrapMode);
            // The size is recorded before allocation so that Update's default extents match the
            // storage.
            texture.Width = width;
            texture.Height = height;
            texture.Depth = depth;
            // Storage of one level is immutable, so a different size or format needs a new
            // texture.
            GL.TexStorage3D(TextureTarget3D.Texture3D, 1, (SizedInternalFormat)format, texture.Width, texture.Height, texture.Depth);
            Disable();
            return texture;
        }

        public static StorageTexture3D CreateFromPixels(int width, int height, int depth, float[] pixels, SizeFormat format = SizeFormat.R32, 
            TextureMinFilter minFilter = TextureMinFilter.Nearest, 
            TextureMagFilter magFilter = TextureMagFilter.Nearest, 
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge)
        {
            StorageTexture3D texture = new StorageTexture3D();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMinFilter, (int) minFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureMagFilter, (int) magFilter);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapS, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapT, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture3D, TextureParameterName.TextureWrapR, (int) wrapMode);
            texture.Width = width;
            texture.Height = height;
            texture.Depth = depth;
            GL.TexStorage3D(TextureTarget3D.Texture3D, 1, (SizedInternalFormat)format, texture.Width, texture.Height, texture.Depth);
            // One float is read per texel, so pixels must hold width × height × depth values.
            GL.TexSubImage3D(TextureTarget3D.Texture3D, 0, 0,0,0,texture.Width, texture.Height,texture.Depth, PixelFormat.Red, PixelType.Float, pixels);
            Disable();
            return texture;
        }

        public static void DisableBinding(int index)
        {
            if (index < 0)
                return;
            // Detaching uses name 0 on the same unit. Negative units are ignored, as in
            // EnableBinding.
            GL.BindImageTexture(index, 0, 0, false, 0, All.None, All.None);
        }
    }
}
