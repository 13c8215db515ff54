/*
 * Tags a software release level with the label shown for it and its style name, such as "danger".
 */
using System;

namespace BeldeVel.Core.NETStandard.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class SoftwareReleaseTypeAttribute : Attribute
{
    public SoftwareReleaseTypeAttribute(string label, string style)
    {
        Label = label;
        Style = style;
    }

    public string Label { get; }

    public string Style { get; }
}
