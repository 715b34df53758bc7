namespace Lanvedor.Reports
{
    /// <summary>
    /// Names the product type (a manifest's typeName, "Demo-" before it for a demo product) that
    /// the marked host class opens.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal sealed class RequestHostAttribute(string typeName) : Attribute
    {
        internal string TypeName { get; } = typeName;
    }

    /// <summary>
    /// Marks the host class that opens a product type when no class names it with
    /// <see cref="RequestHostAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal sealed class DefaultRequestHostAttribute(string typeName) : Attribute
    {
        internal string TypeName { get; } = typeName;
    }

    /// <summary>
    /// Names the string resource that gives a member's text in the user's language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class DynamicLocalizationAttribute : Attribute
    {
        public string ResourceName { get; set; } = string.Empty;
    }
}
