/*
 * Defines an empty marker attribute, applicable to members, parameters, types and generic
 * parameters, that flags a value as possibly null.
 */
using System;

namespace DalviDor.Annotations;

[AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class |
    AttributeTargets.Interface | AttributeTargets.GenericParameter)]
public sealed class CanBeNullAttribute : Attribute
{
}
