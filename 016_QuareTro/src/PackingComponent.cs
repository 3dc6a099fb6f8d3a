namespace QuareTro;

using System;
using System.Text.Json.Serialization;
using AlvaNix;

/// <summary>
/// A single component of a packing
/// </summary>
[Serializable]
public class PackingComponent
{
    /// <summary>
    /// Gets the type of the component.
    /// </summary>
    /// <value>
    /// The type of the component.
    /// </value>
    public ComponentType ComponentType { get; }

    /// <summary>
    /// Gets the length of the component.
    /// </summary>
    /// <value>
    /// The length of the component.
    /// </value>
    public double Length { get; }

    /// <summary>
    /// Gets the width of the component.
    /// </summary>
    /// <value>
    /// The width of the component.
    /// </value>
    public double Width { get; }

    /// <summary>
    /// Gets the height of the component.
    /// </summary>
    /// <value>
    /// The height of the component.
    /// </value>
    public double Height { get; }

    /// <summary>
    /// Gets the weight of the component.
    /// </summary>
    /// <value>
    /// The weight of the component.
    /// </value>
    public double Weight { get; }

    /// <summary>
    /// Gets the volume of the component.
    /// </summary>
    /// <value>
    /// The volume of the component.
    /// </value>
    public double Volume { get; }

    /// <summary>
    /// Gets the density of the component.
    /// </summary>
    /// <value>
    /// The density of the component.
    /// </value>
    public double Density { get; }

    /// <summary>
    /// Only Slat, CrossSlat, Skid, LoweredSkid and Shim set a cross-section; any other component
    /// type leaves Width and Height at zero, so its Volume and Weight come out as zero.
    /// </summary>
    internal PackingComponent(ComponentType componentType, double length, double density)
    {
        ComponentType = componentType;
        switch (ComponentType)
        {
            case ComponentType.Slat:
            case ComponentType.CrossSlat:
                Width = 100d;
                Height = 25d;
                break;
            case ComponentType.Skid:
                Width = 100d;
                Height = 100d;
                break;
            case ComponentType.LoweredSkid:
                Width = 100d;
                Height = 50d;
                break;
            case ComponentType.Shim:
                Width = 100d;
                Height = 25d;
                break;
        }

        Length = length;
        Density = density;
        // Dimensions are in millimetres, and dividing by 1e9 gives cubic metres. For example, a
        // 2000 mm slat of 100 x 25 mm gives 2000*100*25/1e9 = 0.005 m³.
        Volume = Length * Width * Height / 1000000000d;
        // Density is multiplied by cubic metres, so a density of 500 gives a weight of 0.005 * 500
        // = 2.5 in the density's mass unit.
        Weight = Volume * Density;
    }
}
