/*
 * Defines a name-carrying attribute that may repeat on one property, field or parameter, and an
 * empty attribute for parameters only.
 */
using System;

namespace DalviDor.Annotations;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
    AllowMultiple = true)]
public sealed class ValueProviderAttribute : Attribute
{
    [NotNull]
    public string Name { get; }

    public ValueProviderAttribute([NotNull] string name) => Name = name;
}

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InvokerParameterNameAttribute : Attribute
{
}
