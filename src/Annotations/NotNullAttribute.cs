/*
 * Defines three empty marker attributes; NotNullAttribute may also go on events, classes,
 * interfaces and generic parameters, while the two item attributes are limited to methods,
 * properties, delegates, fields and parameters.
 */
using System;

namespace DalviDor.Annotations;

[AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class |
    AttributeTargets.Interface | AttributeTargets.GenericParameter)]
public sealed class NotNullAttribute : Attribute
{
}

/// <summary>
/// Carries no data, so any meaning comes only from tools that read the attribute.
/// </summary>
[AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class ItemNotNullAttribute : Attribute
{
}

[AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class ItemCanBeNullAttribute : Attribute
{
}
