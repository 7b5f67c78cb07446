/*
 * Carries the key and value of a changed preference to event subscribers.
 */
using System;

namespace DalviDor.Services;

public class PreferenceChangedEventArgs : EventArgs
{
    public string PreferenceKey { get; set; }
    public string Value { get; set; }
}
