/*
 * Abstract base for renderers, passing the Android context to BaseObject.
 */
using Android.Content;

namespace Jalbetor.Ogl.Renders
{
	public abstract class RenderObject : BaseObject
	{
		protected RenderObject(Context context) : base(context)
		{
		}
    }
}
