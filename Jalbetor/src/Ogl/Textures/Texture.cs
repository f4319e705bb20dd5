/*
 * Wraps one GL 2D texture object. The constructor generates the name, Enable and Disable bind and
 * unbind the Texture2D target of the active unit, and the static Create factories set filter and
 * wrap parameters, then allocate or upload data. The data can be nothing, a bitmap resource, a
 * bitmap, a colour spectrum or raw RGBA bytes. Width and Height mirror the uploaded size and are
 * what UpdateFromPixels writes over. Every factory leaves the 2D target unbound, so callers bind
 * with Enable before use.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Opengl;
using CoreLibrary.Classes;
using OpenTK.Graphics.ES31;

namespace Jalbetor.Ogl.Textures
{
    public class Texture
    {
        public Texture()
        {
            // Creates an ID for the texture on the GPU
            ID = GL.GenTexture();
        }
        
        /// <summary>
        /// This is the GL texture name, which needs a current GL context when it is generated.
        /// </summary>
        public int ID { get; protected set; }
        public int Width { get; set; } = 1;
        public int Height { get; set; } = 1;
        
        
        public void Enable()
        {
            GL.BindTexture(TextureTarget.Texture2D, ID);
        }
        
        public void Dispose()
        {
            // GL never generates name 0, so only a real name is deleted.
            if (ID > 0)
                GL.DeleteTexture(ID);
        }

        /// <summary>
        /// Overwrites existing storage without resizing it. data must be Width × Height × 4 RGBA
        /// bytes, and storage of that size must already exist, for example from CreateEmpty.
        /// </summary>
        public void UpdateFromPixels(byte[] data, bool mipmap = false)
        {
            Enable();
            GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, Width, Height, PixelFormat.Rgba, PixelType.UnsignedByte,
                data);
            if (mipmap)
                GenerateMipmap();
            Disable();
        }

        /// <summary>
        /// Reallocates level 0 from the bitmap, so the texture takes on the bitmap's size even if
        /// that size differs from before.
        /// </summary>
        public void UpdateFromBitmap(Bitmap bitmap, bool mipmap = false)
        {
            // 'bind' this Texture as being the current one affected
            Enable();

            // Set the height and width based on what's being loaded in
            Width = bitmap.Width;
            Height = bitmap.Height;

            // Load the bitmap into the bound texture.
            GLUtils.TexImage2D((int)TextureTarget.Texture2D, 0, bitmap, 0);

            // The bitmap's pixels are freed here, so callers, including the CreateFromBitmap and
            // CreateFromResource paths, must not use the bitmap afterwards.
            bitmap.Recycle();
            
            // Generate Mip Map
            if (mipmap)
                GenerateMipmap();
            Disable();
        }

        /// <summary>
        /// Acts on whatever texture is currently bound to Texture2D, so call it between Enable and
        /// Disable.
        /// </summary>
        public static void GenerateMipmap()
        {
            GL.GenerateMipmap(TextureTarget.Texture2D);
        }
        
        /// <summary>
        /// Unbinds any 2D texture on the active unit, not only this one.
        /// </summary>
        public static void Disable()
        {
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        public static Texture CreateEmpty(int width, int height,
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear)
        {
            Texture texture = new Texture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int) minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int) magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int) wrapMode);
            texture.Width = width;
            texture.Height = height;
            // A null data pointer allocates storage without filling it, so the contents are
            // undefined until written.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, texture.Width, texture.Height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);
            Disable();
            return texture;
        }

        public static Texture CreateFromResource(
            Resources resources, int resourceId,
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear,
            bool mipmap = true)
        {
            Texture texture = new Texture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)wrapMode);
            // InScaled = false keeps the resource's own pixel size instead of scaling it to the
            // screen density.
            Bitmap bitmap = BitmapFactory.DecodeResource(resources, resourceId, new BitmapFactory.Options() {InScaled = false});
            texture.UpdateFromBitmap(bitmap, mipmap);
            Disable();
            return texture;
        }

        public static Texture CreateFromBitmap(
            Bitmap bitmap,
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear,
            bool mipmap = true)
        {
            Texture texture = new Texture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)wrapMode);
            texture.UpdateFromBitmap(bitmap, mipmap);
            Disable();
            return texture;
        }
        
        public static Texture CreateFromSpectrum(Spectrum spectrum, 
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear,
            bool mipmap = false)
        {
            Texture texture = new Texture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)wrapMode);
            // This is a one-pixel-high strip whose width is the spectrum's width, 256 for
            // MIPRender, so RawPixels must hold Width × 4 bytes.
            texture.Width = spectrum.Width;
            texture.Height = 1;
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, texture.Width, texture.Height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, spectrum.RawPixels);
            if (mipmap)
                GenerateMipmap();
            Disable();
            return texture;
        }

        public static Texture CreateFromPixels(int width, int height, byte[] pixels,
            TextureWrapMode wrapMode = TextureWrapMode.ClampToEdge,
            TextureMinFilter minFilter = TextureMinFilter.Linear,
            TextureMagFilter magFilter = TextureMagFilter.Linear,
            bool mipmap = false)
        {
            Texture texture = new Texture();
            texture.Enable();
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int) minFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int) magFilter);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int) wrapMode);
            GL.TexParameter (TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int) wrapMode);
            texture.Width = width;
            texture.Height = height;
            // pixels must hold width × height × 4 RGBA bytes.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, texture.Width, texture.Height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
            if (mipmap)
                GenerateMipmap();
            Disable();
            return texture;
        }
    }
}
