using System;

/// <summary>
/// Marks a serialized field the inspector shows but does not let one edit: the code sets it, the inspector only reports it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute
{
}
