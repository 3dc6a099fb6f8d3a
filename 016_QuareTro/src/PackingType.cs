#nullable enable
namespace QuareTro;

using System;
using System.Data;
using AlvaNix;
using static AlvaNix.Utils;

/// <summary>
/// Rappresenta il tipo di imballaggio da adottare
/// </summary>
[Serializable]
public sealed class PackingType
{
    /// <summary>
    /// Tipo di IMBALLAGGIO
    /// </summary>
    public static readonly PackingType NONE = new PackingType();

    /// <summary>
    /// Initializes a new instance of the <see cref="PackingType"/> class.
    /// </summary>
    private PackingType()
    {
        // This sentinel has infinite weight, height and depth limits and zero geometry and cost,
        // so nothing is ever rejected for size and nothing adds cost.
        this.Type = PackingCode.Generic;
        this.Sign = "None";
        this.Usage = ApplicationTypes.All;
        this.MaxWeight = double.PositiveInfinity;
        this.MaxHeight = double.PositiveInfinity;
        this.MaxDepth = double.PositiveInfinity;
        this.MinDepth = 0;
        this.BaseAxisPitch = 0;
        this.VerticalAxisPitch = 0;
        this.FirstBaseBarDistance = 0;
        this.BaseBarsPitch = 0;
        this.SidesAxisPitch = 0;
        this.MaterialDensity = 0;
        this.BaseBarSectionH = 0;
        this.BaseBarSectionB = 0;
        this.LatBarSectionH = 0;
        this.LatBarSectionB = 0;
        this.IsLowered = false;
        this.Cost = 0.0M;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PackingType"/> class.
    /// </summary>
    /// <param name="reader">The reader.</param>
    public PackingType(IDataReader reader)
    {
        // The column names must match the database query, and every column is required and
        // converted by ConvertTo.
        this.Type = Utils.ConvertTo<PackingCode>(reader["IdPackingType"]);
        this.Sign = Utils.ConvertTo<string>(reader["Sign"]);
        this.Usage = Utils.ConvertTo<ApplicationTypes>(reader["Usage"]);
        this.MaxWeight = Utils.ConvertTo<double>(reader["MaxWeight"]);
        this.MaxHeight = Utils.ConvertTo<double>(reader["MaxHeight"]);
        this.MaxDepth = Utils.ConvertTo<double>(reader["MaxDepth"]);
        this.MinDepth = Utils.ConvertTo<double>(reader["MinDepth"]);
        this.BaseAxisPitch = Utils.ConvertTo<double>(reader["BaseAxisPitch"]);
        this.VerticalAxisPitch = Utils.ConvertTo<double>(reader["VerticalAxisPitch"]);
        this.FirstBaseBarDistance = Utils.ConvertTo<double>(reader["FirstBaseBarDistance"]);
        this.BaseBarsPitch = Utils.ConvertTo<double>(reader["BaseBarsPitch"]);
        this.SidesAxisPitch = Utils.ConvertTo<double>(reader["SidesAxisPitch"]);
        this.IsLowered = Utils.ConvertTo<bool>(reader["IsLowered"]);
        this.BaseBarSectionH = Utils.ConvertTo<double>(reader["BaseBarSectionH"]);
        this.BaseBarSectionB = Utils.ConvertTo<double>(reader["BaseBarSectionB"]);
        this.LatBarSectionH = Utils.ConvertTo<double>(reader["LatBarSectionH"]);
        this.LatBarSectionB = Utils.ConvertTo<double>(reader["LatBarSectionB"]);
        this.MaterialDensity = Utils.ConvertTo<double>(reader["MaterialDensity"]);
        this.Cost = Utils.ConvertTo<decimal>(reader["Cost"]);
    }

    /// <summary>
    /// Gets the type.
    /// </summary>
    /// <value>The type.</value>
    public PackingCode Type { get; }

    /// <summary>
    /// Gets the sign.
    /// </summary>
    /// <value>The sign.</value>
    public string Sign { get; }

    /// <summary>
    /// Gets the maximum weight.
    /// </summary>
    /// <value>The maximum weight.</value>
    public double MaxWeight { get; }

    /// <summary>
    /// Gets the maximum height.
    /// </summary>
    /// <value>The maximum height.</value>
    public double MaxHeight { get; }

    /// <summary>
    /// Gets the maximum depth.
    /// </summary>
    /// <value>The maximum depth.</value>
    public double MaxDepth { get; }

    /// <summary>
    /// Gets the minimum depth.
    /// </summary>
    /// <value>The minimum depth.</value>
    public double MinDepth { get; }

    /// <summary>
    /// Gets the base axis pitch.
    /// </summary>
    /// <value>The base axis pitch.</value>
    public double BaseAxisPitch { get; }

    /// <summary>
    /// Gets the vertical axis pitch.
    /// </summary>
    /// <value>The vertical axis pitch.</value>
    public double VerticalAxisPitch { get; }

    /// <summary>
    /// Gets or sets the first base bar distance.
    /// </summary>
    /// <value>The first base bar distance.</value>
    public double FirstBaseBarDistance { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is lowered.
    /// </summary>
    /// <value>True if the instance is lowered, or false otherwise.</value>
    public bool IsLowered { get; set; }

    /// <summary>
    /// Gets or sets the base bars pitch.
    /// </summary>
    /// <value>The base bars pitch.</value>
    public double BaseBarsPitch { get; set; }

    /// <summary>
    /// Gets or sets the sides axis pitch.
    /// </summary>
    /// <value>The sides axis pitch.</value>
    public double SidesAxisPitch { get; set; }

    /// <summary>
    /// Gets the density of the material.
    /// </summary>
    /// <value>The density of the material.</value>
    public double MaterialDensity { get; }

    /// <summary>
    /// Gets the center support height.
    /// </summary>
    /// <value>The height of the center support.</value>
    public double BaseBarSectionH { get; }

    /// <summary>
    /// Gets the center support depth.
    /// </summary>
    /// <value>The depth of the center support.</value>
    public double BaseBarSectionB { get; }

    /// <summary>
    /// Gets the side support height.
    /// </summary>
    /// <value>The height of the side support.</value>
    public double LatBarSectionH { get; }

    /// <summary>
    /// Gets the side support depth.
    /// </summary>
    /// <value>The depth of the side support.</value>
    public double LatBarSectionB { get; }

    /// <summary>
    /// Gets the cost factor.
    /// </summary>
    /// <value>The cost factor.</value>
    public decimal Cost { get; }

    /// <summary>
    /// Le applicazioni a cui è riferita la tipologia di imballaggio
    /// </summary>
    public ApplicationTypes Usage { get; }

    /// <summary>
    /// Returns a <see cref="string" /> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="string" /> that represents this instance.</returns>
    public override string ToString() => this.Sign;

    /// <summary>
    /// Determines whether the specified <see cref="object" />, is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
    /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
    public override bool Equals(object? obj)
    {
        // Equality is by PackingCode only, so two types loaded with different limits but the same
        // code compare equal.
        var other = obj as PackingType;
        return other != null && (ReferenceEquals(this, obj) || this.Type == other.Type);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
    public override int GetHashCode() => this.Type.GetHashCode();

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="a">a.</param>
    /// <param name="b">The b.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(PackingType? a, PackingType? b) {
        // A null left operand equals only a null right operand, which avoids a
        // NullReferenceException.
        if (a is not null) return a.Equals(b);
        return b is null;
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="a">a.</param>
    /// <param name="b">The b.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(PackingType a, PackingType? b) => !(a == b);
}
