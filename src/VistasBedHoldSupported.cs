using System.Collections.Generic;

namespace BMS.VistaIntegration.Mdws
{
    /// <summary>
    /// The names of the sites that support bed hold, filled by the caller.
    /// </summary>
    public static class VistasBedHoldSupported
    {
        public static readonly List<string> SiteNames = new List<string>();

        public static bool IsBedHoldSupported( string siteName )
        {
            lock ( SiteNames )
            {
                return SiteNames.Contains( siteName );
            }
        }
    }
}
