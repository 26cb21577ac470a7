using System;
using System.Text;
using System.Runtime.InteropServices;

namespace App.Utils
{
  internal class RegionUtil
  {
    [DllImport("kernel32.dll", SetLastError = true, ExactSpelling = true)]
    private static extern int GetUserGeoID(SysGeoClass geoClass);
    /// <summary>
    /// Values match the Win32 GEOCLASS constants; only the nation class is used.
    /// </summary>
    private enum SysGeoClass
    {
      GEOCLASS_NATION = 16,   // Nations
      GEOCLASS_REGION = 14,   // Regions
      GEOCLASS_ALL = 0,       // All geographical locations
    }

    [DllImport("kernel32.dll")]
    private static extern int GetUserDefaultLCID();

    [DllImport("kernel32.dll")]
    private static extern int GetGeoInfo(int geoId, SysGeoType geoType, StringBuilder output, int maxOutputSize, int langId);
    /// <summary>
    /// Values match the Win32 SYSGEOTYPE constants; only GEO_ISO2 is read.
    /// </summary>
    private enum SysGeoType
    {
        GEO_NATION = 1,           // nation code for this location (integer)
        GEO_LATITUDE = 2,         // latitude of the leftmost point on the border of this location (value * 1,000,000)
        GEO_LONGITUDE = 3,        // longitude of the topmost point on the border of this location (value * 1,000,000)
        GEO_ISO2 = 4,             // 2-letter abbreviation of ISO name (discussed below)
        GEO_ISO3 = 5,             // 3-letter abbreviation of ISO name (discussed below)
        GEO_RFC1766 = 6,          // RFC 1766 name of this location in euro languages
        GEO_LCID = 7,             // windows locale which best represents this location (integer)
        GEO_FRIENDLYNAME = 8,     // name which is appropriate to use when referring to this location
        GEO_OFFICIALNAME = 9,     // official name of this location
        GEO_TIMEZONES = 10,       // abbreviated ASCII timezone names separated by semicolons
        GEO_OFFICIALLANGUAGES = 11,   // abbreviated ASCII language names surrounded by square brackets and separated by semicolons
        GEO_ISO_UN_NUMBER = 12,   // country identifiers as described by the United Nations
        GEO_PARENT = 13,          // the nation which this location is part of
        GEO_DIALINGCODE = 14,     // the phone prefix used to dial into this location
        GEO_CURRENCYCODE = 15,    // the three-letter symbol of the national currency
        GEO_CURRENCYSYMBOL = 16,  // the (one or two letter) symbol of the national currency
        GEO_NAME = 17,            // the name of this geographical location which would be displayed in a drop-down list of locations
        GEO_ID = 18,              // the numeric ID which identifies this real-world location
    }

    // Returns a string representing a 2-letter ISO 3166-1 code of the user's home region.
    // It can be "" when API error occurs - GetLastError() retrieved the code.
    internal static string GetUserHomeRegion()
    {
      // Off Windows: the region from the settings, else the OS region.
      if (!OperatingSystem.IsWindows())
      {
        return string.IsNullOrEmpty(Settings.Current.HomeRegion) ? System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName : Settings.Current.HomeRegion;
      }
      // The capacity is passed as the buffer size and is far more than a two-letter code needs.
      StringBuilder sb = new StringBuilder(256);
      // This asks for the user's nation-level geo id as an ISO2 code, in the language of the
      // default locale. A zero return means the call failed.
      if (GetGeoInfo(GetUserGeoID(SysGeoClass.GEOCLASS_NATION), SysGeoType.GEO_ISO2, sb, sb.Capacity,
        GetUserDefaultLCID()) == 0)
      {
        Logger<RegionUtil>.E(String.Format("Cannot determine the user's home region {0}", PInvoke.Kernel32.GetLastError()));
        // Callers get an empty string, never null, on failure.
        return "";
      }
      return sb.ToString().Trim();
    }
  }
}
