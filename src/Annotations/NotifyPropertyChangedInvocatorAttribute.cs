/*
 * Defines a method-only marker attribute that can record a parameter name; the parameterless
 * constructor leaves ParameterName null.
 */
using System;

namespace DalviDor.Annotations;

[AttributeUsage(AttributeTargets.Method)]
public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
{
    public NotifyPropertyChangedInvocatorAttribute()
    {
    }

    public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName) => ParameterName = parameterName;

    [CanBeNull]
    public string ParameterName { get; }
}
