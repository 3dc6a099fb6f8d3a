/*
 * Attribute that marks a project patcher with the inclusive range of versions, from start to end,
 * that it applies to.
 */
using System;

namespace QuareTro
{
    sealed class ProjectPatcherAttribute : Attribute
    {
        internal readonly Version startVersion;
        internal readonly Version endVersion;

        /// <summary>
        /// Version.Parse throws on text that is not a valid version, and equal start and end
        /// versions are accepted.
        /// </summary>
        internal ProjectPatcherAttribute(string startVersion, string endVersion)
        {
            this.startVersion = Version.Parse(startVersion);
            this.endVersion = Version.Parse(endVersion);

            if (this.startVersion > this.endVersion)
            {
                throw new ArgumentException("startVersion cannot be higher than endVersion");
            }
        }
    }
}
