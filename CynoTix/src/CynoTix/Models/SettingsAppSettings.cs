/*
 * Holds the chosen UI language, offers three language codes, and switches the resource culture.
 */
using System.Collections.Generic;

namespace CynoTix.Models
{
    public class SettingsAppSettings
    {
        public string Language { get; set; } 
        public List<string> AvailableLanguages { get; } = new List<string>() { "en", "it", "fr" };
        /// <summary>
        /// Language is assigned first, so a name that makes CultureInfo throw leaves Language
        /// updated and the resource culture unchanged.
        /// </summary>
        public void SetLanguage(string language)
        {
            Language = language;
            assets.resources.Languages.Culture = new System.Globalization.CultureInfo(language);
        }
    }
}
