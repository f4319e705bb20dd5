// Stand-in for Java.Interop.ExportFieldAttribute: marks a static method whose result the host exposes as a named field.
using System;

namespace Java.Interop
{
    /// <summary>Exposes a static method's result as a field of the given name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) => Name = name;

        /// <summary>The field name.</summary>
        public string Name { get; }
    }
}
