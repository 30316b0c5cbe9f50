using System.Configuration;

namespace FusionExtensions.FusionWebIntegration
{
    /// <summary>
    /// The designers' page addresses. The host program's configuration file may set each one in
    /// its appSettings, under the property's name; otherwise the designers' own addresses are
    /// used. The plug-ins add their query parameters to these.
    /// </summary>
    public static class WebIntegrationSettings
    {
        public static string AldavexDesignerUrl
        {
            get { return Get("AldavexDesignerUrl", "https://www.aldavex.fi/designer/#/worktop?fusion=1"); }
        }

        public static string AldavexBackPanelUrl
        {
            get { return Get("AldavexBackPanelUrl", "https://www.backpanel-designer.example/designer/#/backpanel?fusion=1"); }
        }

        public static string LedcutDesignerUrl
        {
            get { return Get("LedcutDesignerUrl", "https://designer.example/ledcut/cgi-bin/ledfusion2.acu"); }
        }

        private static string Get(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
