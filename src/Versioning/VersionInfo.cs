namespace Versioning
{
    /// <summary>
    /// Version of this build. The revision is the source revision the build was made from; asset
    /// bundles are cached under it, so a new build downloads them again.
    /// </summary>
    public static class VersionInfo
    {
        /// <summary>
        /// Source revision of this build.
        /// </summary>
        public const int SVNRevision = 1;

        /// <summary>
        /// Version name of this build, ending in the revision.
        /// </summary>
        public static readonly string FullBuildVersion = "1.0.0." + SVNRevision;
    }
}
