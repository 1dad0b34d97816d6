// ReSharper disable CheckNamespace

using System;

namespace Quaneren.Conversion.Properties
{
    /// <summary>
    /// Indicates that the value of the marked element could never be <c>null</c>.
    /// <example>
    /// <code>
    /// [NotNull]
    /// public object Foo()
    /// {
    ///     return null; // Warning: Possible 'null' assignment
    /// }
    /// </code>
    /// </example>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Allowed on methods and constructors, at most once each, and Inherited = true lets overriding
    /// members keep the mark; the one value it stores is the name of the parameter that holds a
    /// format string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false,
                    Inherited = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// The name is kept exactly as given; nothing checks that a parameter with that name exists
        /// on the marked member.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// The private setter means the name is fixed once the constructor has run.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Only parameters may carry this marker, and it holds no state, so being applied is its whole
    /// meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// AttributeTargets.All lets it mark any kind of element, though only once per element.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Chains to the bool constructor with true, so writing the attribute with no argument sets
        /// Required to true.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
            
        }

        /// <summary>
        /// Passing false lets an element state explicitly that it needs no localization.
        /// </summary>
        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    /// Limited to classes and repeatable on one class; it marks itself with typeof(Attribute),
    /// stating that classes carrying it are expected to derive from Attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// NotNull on the parameter and the property says baseType should never be null, but the
        /// constructor stores it without any check.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType) 
        {
            BaseType = baseType;
        }

        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Parameter-only, with AllowMultiple left at its default of false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }

    /// <summary>
    /// Method-only marker with no state; it is inherited by overrides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    public sealed class PureAttribute : Attribute
    {
    }

    // ASP.NET MVC attributes

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format argument is not kept in any field or property; it survives only as
        /// constructor data in the attribute's metadata.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Assembly-level and repeatable, so one assembly can list several location formats.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Like the other location-format constructors here, it stores nothing from format.
        /// </summary>
        public AspMvcAreaPartialViewLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        public AspMvcAreaViewLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// Same shape as the area variants above: assembly-level, repeatable, with an unstored format
    /// argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        public AspMvcMasterLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        public AspMvcViewLocationFormatAttribute(string format)
        {
        }
    }

    /// <summary>
    /// From here on, the parameter markers hold no data; only where they are applied matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcMasterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcModelTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// Derives from PathReferenceAttribute rather than Attribute directly, so it inherits that
    /// base's behaviour, and may mark methods as well as parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    /// Can be put on a whole class or on a single method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcTemplateAttribute : Attribute
    {
    }

    /// <summary>
    /// Shares the PathReferenceAttribute base and the method-or-parameter targets of
    /// AspMvcPartialViewAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>
    /// Targets properties as well as parameters, unlike most markers in this group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter), System.Reflection.Obfuscation(Exclude = true)]
    public sealed class AspMvcActionSelectorAttribute : Attribute
    {
    }
    
    /// <summary>
    /// Methods and parameters may carry it, and overrides inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true), 
    System.Reflection.Obfuscation(Exclude = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}
