/*
 * Defines a marker attribute for constructors, methods, properties and delegates whose only
 * constructor records the name of a format parameter.
 */
using System;

namespace DalviDor.Annotations;

[AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
public sealed class StringFormatMethodAttribute : Attribute
{
    public StringFormatMethodAttribute([NotNull] string formatParameterName) =>
        FormatParameterName = formatParameterName;

    [NotNull]
    public string FormatParameterName { get; }
}
