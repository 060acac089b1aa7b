/*
 * Marker attributes that take documentation key strings; their constructors discard the arguments,
 * so an attribute instance holds no data.
 */
using System;

namespace NatShareU.Docs
{
    public sealed class DocAttribute : Attribute
    {
        public DocAttribute(string descriptionKey) {}
        public DocAttribute(string summaryKey, string descriptionKey) {}
    }
    public sealed class CodeAttribute : Attribute
    {
        public CodeAttribute(string key) {}
    }
    public sealed class RefAttribute : Attribute
    {
        public RefAttribute(params string[] keys) {}
    }
}
