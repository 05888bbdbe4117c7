/*
 * Sets the assembly version attributes and holds a version string with a "Beta" suffix.
 */
using System;
using System.Reflection;

// Increase version number here
[assembly: AssemblyVersion("1.4.40.70")]
[assembly: AssemblyFileVersion("1.4.40.70")]

namespace FenmeFen
{
    internal class VersionInfo
    {
        public const String VersionInfoString = "1.4.40.70 Beta";
    }
}
