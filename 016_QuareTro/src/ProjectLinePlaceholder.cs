using System;

namespace QuareTro
{
    /// <summary>
    /// Object placed in an OrderLine of type Loose.AdditionalItem in place of a Project, when a project is deleted.
    /// </summary>
    public record ProjectLinePlaceholder(int OrderLineId, int VersionNumber, int BatchCount, string Reference, string Sign);
}
