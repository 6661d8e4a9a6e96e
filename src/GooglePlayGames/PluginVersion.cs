namespace GooglePlayGames
{
    /// <summary>
    /// Version of the Google Play Games plugin.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The version integer. This integer is incremented with each subsequent release.
        /// For example, any version after 0.9.2 must be at least 3, any version after 0.9.3
        /// must be at least 4, and so on.
        /// </summary>
        public const int VersionInt = 2306;

        /// <summary>
        /// The version string. Use semantic versioning (<a href="http://semver.org" />). So major
        /// releases will be 1.0.0, 2.0.0, and minor releases 0.1.0, 0.2.0, and bug fixes 0.1.1,
        /// 0.1.2, etc. We will use "-pre" suffix for pre-release version: 0.5.0-pre. 
        /// </summary>
        public const string VersionString = "0.9.02";

        /// <summary>
        /// The minimum version of the gradle build file dependencies - i.e. indicates that this plugin
        /// requires the dependency "com.google.android.gms:play-services:@lt@MIN_GMSCORE_VERSION@gt@ or
        /// higher to be included in the gradle build.
        /// </summary>
        public const long MinGmsCoreVersionCode = 4452000L;
    }
}
