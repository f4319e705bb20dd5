// Stand-in for Android.Util.IAttributeSet: the attributes a layout gives a view.
namespace Android.Util
{
    /// <summary>The attributes a layout gives a view.</summary>
    public partial interface IAttributeSet
    {
        int AttributeCount { get; }

        /// <summary>The attribute's name, with its prefix if any ("app:state").</summary>
        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceURI, string name);
    }
}
