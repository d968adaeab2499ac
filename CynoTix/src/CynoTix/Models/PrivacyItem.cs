/*
 * Consent entry for a privacy setting: a key, a label, an on/off Value, a Mandatory flag and
 * labelled links to related documents.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace CynoTix.Models
{
    public class PrivacyLink
    {
        public String Url { get; set; }
        public String Label { get; set; }
    }

    public class PrivacyItem
    {
        public String Key { get; set; }
        public String Label { get; set; }
        public Boolean Value { get; set; }
        public Boolean Mandatory { get; set; }
        public List<PrivacyLink> Links { get; set; }
    }
}
