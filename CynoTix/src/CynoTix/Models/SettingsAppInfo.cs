/*
 * Plain bag of numbered text slots for app information, certificates, company details and a
 * manual. Each slot is an independent string, and nothing here links, validates or orders them.
 */
using BelriTro.Models.Base;
using SQLite;

namespace CynoTix.Models
{
    public class SettingsAppInfo
    {
        public string AppInfo1 { get; set; }
        public string AppInfo2 { get; set; }
        public string AppInfo3 { get; set; }
        public string Certificate1 { get; set; }
        public string Certificate2 { get; set; }
        public string Certificate3 { get; set; }
        public string Certificate4 { get; set; }
        /// <summary>
        /// Company1 through Company10 are ten separate properties rather than a collection, so
        /// adding a slot means adding a property.
        /// </summary>
        public string Company1 { get; set; }
        public string Company2 { get; set; }
        public string Company3 { get; set; }
        public string Company4 { get; set; }
        public string Company5 { get; set; }
        public string Company6 { get; set; }
        public string Company7 { get; set; }
        public string Company8 { get; set; }
        public string Company9 { get; set; }
        public string Company10 { get; set; }
        public string Manual1 { get; set; }
    }
}
