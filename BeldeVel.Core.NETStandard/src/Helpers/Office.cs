/*
 * Reports the installed Office version and bitness as one string by reading HKEY_LOCAL_MACHINE
 * through native registry calls. GetVersion first finds a version number, trying Click-to-Run
 * configuration before per-version Excel InstallRoot keys, each under the native and Wow6432Node
 * trees. It then maps the number's first two characters to a name from the table the constructor
 * fills. Bitness is found with the same fallback order, and every read goes through
 * GetValueFromKey, which opens, queries and closes one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace BeldeVel.Core.NETStandard.Helpers;

public class Office
{
    // ReSharper disable InconsistentNaming
    private static readonly UIntPtr HKEY_LOCAL_MACHINE = new(0x80000002u);
    // ReSharper restore InconsistentNaming

    [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
    private static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out UIntPtr phkResult);

    [DllImport("Advapi32.dll")]
    private static extern uint RegCloseKey(UIntPtr hKey);

    [DllImport("advapi32.dll")]
    private static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

    /// <summary>
    /// Maps major version keys to display names; the legacy probe only tries these keys, so a
    /// version missing here is neither detected that way nor named.
    /// </summary>
    private readonly Dictionary<string, string> _latestVersions = new();
    public Office()
    {
        _latestVersions.Add("12.0", "Office2007");
        _latestVersions.Add("14.0", "Office2010");
        _latestVersions.Add("15.0", "Office2013");
        _latestVersions.Add("16.0", "Office2016 and higher");
    }

    /// <summary>
    /// The first non-null result wins: Click-to-Run gives the reported version string, while the
    /// legacy probes give only a dictionary key such as "16.0".
    /// </summary>
    private string? GetVersionNumber()
    {
        var version = GetVersionNumberClickToRun(@"SOFTWARE\Microsoft\Office\");
        if (version == null) { version = GetVersionNumberClickToRun(@"SOFTWARE\Wow6432Node\Microsoft\Office\"); }
        if (version == null) { version = GetVersionNumber(@"SOFTWARE\Microsoft\Office\"); }
        if (version == null) { version = GetVersionNumber(@"SOFTWARE\Wow6432Node\Microsoft\Office\"); }
        return version;
    }

    private string? GetVersionNumber(string key)
    {
        string? versionNumberString = null;
        foreach (string version in _latestVersions.Keys.Reverse())
        {
            // Stops at the first key, in reverse dictionary enumeration order, whose InstallRoot key
            // opens; GetValueFromKey gives null only when opening fails, so the Path value itself
            // is not checked.
            if (GetValueFromKey(key + version + @"\Excel\InstallRoot", "Path") != null)
            {
                versionNumberString = version;
                break;
            }
        }
        return versionNumberString;
    }

    private static string? GetVersionNumberClickToRun(string key)
    {
        var version = GetValueFromKey(key + @"\ClickToRun\Configuration", "ClientVersionToReport");
        return string.IsNullOrEmpty(version) ? null : version;
    }

    public string? GetVersion()
    {
        var versionNumberString = GetVersionNumber();
        // Takes the first two characters as the major number: "16.0" gives "16", which the lookup
        // below turns back into "16.0" and so "Office2016 and higher". A null or empty version
        // becomes ".0", which matches nothing.
        var versionNumberStringMajor = string.IsNullOrEmpty(versionNumberString) ? null : versionNumberString[..2];

        _ = _latestVersions.TryGetValue(versionNumberStringMajor + @".0", out var versionName);
        if (versionName == null)
        {
            // Unknown majors return the raw version string, or null when none was found, with no
            // bitness added.
            return versionNumberString;
        }

        // append version number
        versionName += ", v" + versionNumberString;

        // A legacy "16.0" whose Excel Bitness is x64 yields "Office2016 and higher, v16.0, 64
        // bit"; values other than x64 or x86 leave the result null and fall through.
        var is64Bit = IsOfficeClickToRun64Bit(@"SOFTWARE\Microsoft\Office\");
        if (is64Bit == null){ is64Bit = IsOfficeClickToRun64Bit(@"SOFTWARE\Wow6432Node\Microsoft\Office\"); }

        if (is64Bit == null){ is64Bit = IsOffice64Bit(@"SOFTWARE\Microsoft\Office\", versionNumberString!); }
        if (is64Bit == null){ is64Bit = IsOffice64Bit(@"SOFTWARE\Wow6432Node\Microsoft\Office\", versionNumberString!); }

        if (is64Bit != null && is64Bit.Value)
        {
            versionName += ", 64 bit";
        }
        else if (is64Bit != null && !is64Bit.Value)
        {
            versionName += ", 32 bit";
        }
        else
        {
            versionName += ", Unknown bit";
        }
        return versionName;
    }

    private static bool? IsOfficeClickToRun64Bit(string key)
    {
        bool? is64Bit = null;

        var platform = GetValueFromKey(key + @"\ClickToRun\Configuration", "Platform");
        if (platform == "x64")
        {
            is64Bit = true;
        } else if (platform == "x86")
        {
            is64Bit = false;
        }

        return is64Bit;
    }

    private static bool? IsOffice64Bit(string key, string version)
    {
        bool? is64Bit = null;

        var bitness = GetValueFromKey(key + version + @"\Excel", "Bitness");
        if (bitness == "x86")
        {
            is64Bit = false;
        } else if (bitness == "x64")
        {
            is64Bit = true;
        }

        return is64Bit;
    }

    /// <summary>
    /// Returns null only when the key cannot be opened; once it is open, the buffer's text is
    /// returned whatever the query result.
    /// </summary>
    private static string? GetValueFromKey(string key, string prop)
    {
        var retVal = UIntPtr.Zero;
        try
        {
            var regOpenResult = RegOpenKeyEx(HKEY_LOCAL_MACHINE, key, 0, 0x0101, out retVal);
            if (regOpenResult != 0) { return null; }

            uint pBufType = 0;
            uint pBufSize = 1024;
            var pBuf = new StringBuilder((int)pBufSize);
            _ = RegQueryValueEx(retVal, prop, 0, ref pBufType, pBuf, ref pBufSize);
            return pBuf.ToString();
        }
        finally
        {
            // Closing sits in finally so the early return still releases the handle; 0 means no
            // key was opened.
            if (retVal != UIntPtr.Zero) { _ = RegCloseKey(retVal); }
        }
    }
}
