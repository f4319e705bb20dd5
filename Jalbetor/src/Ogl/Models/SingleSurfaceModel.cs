namespace Jalbetor.Ogl.Models
{
    /// <summary>
    /// Base for models drawn as a single surface; it adds only the camera-dependence flag.
    /// </summary>
    public abstract class SingleSurfaceModel : Model
    {
        /// <summary>
        /// Есть ли в шейдере зависимость от позиции виртуальной камеры
        /// </summary>
        public bool LookToCamera { get; set; }

        protected SingleSurfaceModel()
        {

        }
    }
}
