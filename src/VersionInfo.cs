/*
 * Serializable record pairing a version string and two URLs with Windows version and build lists.
 */
using System;

[Serializable]
public class VersionInfo
{
    public string Version;
    public string URL;
    public string InstallerURL;
    public string[] WindowsVersions;
    public string[] WindowsBuilds;
}
