using System;
using System.Diagnostics;

namespace JALMERA.ServerApi.Data.Util
{
    public static class VersionUtil
    {
        /// <summary>
        /// Turns the parts that a parsed version leaves undefined (-1) into 0, so that "1.2" and
        /// the file version 1.2.0.0 compare equal.
        /// </summary>
        public static Version FixVersion(this Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        public static Version VersionFromFileInfo(FileVersionInfo fileVersionInfo)
        {
            return new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
        }
    }
}
