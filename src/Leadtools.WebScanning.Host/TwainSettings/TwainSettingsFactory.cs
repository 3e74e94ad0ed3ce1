using System;

namespace Leadtools.WebScanning.Host.TwainSettings
{
    public class TwainSettingsFactory
    {
        public static TwainSettings CreateTwainSettings(string sourceName)
        {
            string name = sourceName.ToLower();
            TwainSettings twainSettings = null;

            if (string.Equals(name, "adaptive", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new AdaptiveSettings();
            }
            else if (string.Equals(name, "panini twain interfaceX", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new PaniniSettings();
            }
            else if (string.Equals(name, "Panini Twain Interface", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainPaniniIdealSetting();
            }
            else if (string.Equals(name, "epson tm-s1000 twain2.0", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEsponTms1000Setting();
            }
            else if (string.Equals(name, "epson ds-760-860", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEpsonDS760Setting();
            }
            else if (string.Equals(name, "EPSON DS-770", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainEpsonDS770Setting();
            }
            else if (string.Equals(name, "docucap", StringComparison.InvariantCultureIgnoreCase))
            {
                twainSettings = new TwainDocucapSetting();
            }
            else
            {
                twainSettings = new GenericTwainSettings();
            }

            return twainSettings;
        }
    }
}
