/*
 * Maps a TWAIN source name to the settings object whose ApplySettings will configure that scanner.
 * The name is compared against CommonConstants values in a fixed order, and the first match wins.
 * A name that matches none of them yields GenericTwainSettings, so the result is never null.
 */
using System;
using Leadtools.WebScanning.Host.Custom;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    public class TwainSettingsFactory
    {
        public static TwainSettings CreateTwainSettings(string sourceName)
        {
            // A null sourceName throws here at ToLower, before any comparison.
            string name = sourceName.ToLower();
            TwainSettings twainSettings = null;

            // Comparisons ignore case, so a source name that differs from a constant only in
            // letter case still selects that constant's class.
            if (string.Equals(name, CommonConstants.SMARTSOURCE_ADAPTIVE, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new AdaptiveSettings();
            }
            else if (string.Equals(name, CommonConstants.PANINI_VISION_X, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new PaniniSettings();
            }
            else if (string.Equals(name, CommonConstants.PANINI_IDEAL, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainPaniniIdealSetting();
            }
            else if (string.Equals(name, CommonConstants.EPSON_CAPTUREONE, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEsponTms1000Setting();
            }
            else if (string.Equals(name, CommonConstants.EPSON_DS760, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEpsonDS760Setting();
            }
            else if (string.Equals(name, CommonConstants.EPSON_DS770, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEpsonDS770Setting();
            }
            else if (string.Equals(name, CommonConstants.DOCUCAP, StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainDocucapSetting();
            }
            else
            {
                // Any name that matches none of the seven constants lands here and gets settings
                // that apply nothing.
                twainSettings = new GenericTwainSettings();
            }

            return twainSettings;
        }
    }
}
