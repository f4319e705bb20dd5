using Android.Content;

using Jalbetor.Utils;

using OpenTK;

using System;

namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Base class for models
    /// </summary>
    public abstract class Model : IDisposable
    {
        /// <summary>
        /// Местоположение и ориентация модели
        /// </summary>
        public Matrix4 ModelMatrix { get; set; } = Matrix4.Identity;

        /// <summary>
        /// Called every frame with a current GL context; implementations create their GL objects on
        /// first use.
        /// </summary>
        public abstract void Draw();

        public virtual void Dispose()
        {

        }

        /// <summary>
        /// Loads shader text from the Android assets through the given context.
        /// </summary>
        protected string ShaderSource(Context context, string filename)
        {
            return GuiHelper.ShaderSource(context.Assets, filename);
        }
    }
}
