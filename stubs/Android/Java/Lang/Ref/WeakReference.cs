// Stand-in for Java.Lang.Ref.WeakReference: a reference that lets its object be collected.
namespace Java.Lang.Ref
{
    /// <summary>A weak reference to an object.</summary>
    public partial class WeakReference : Object
    {
        private readonly System.WeakReference<Object> _ref;

        public WeakReference(Object referent) => _ref = new System.WeakReference<Object>(referent);

        /// <summary>The object, or null once it is collected or cleared.</summary>
        public Object Get() => _ref.TryGetTarget(out var target) ? target : null;
    }
}
