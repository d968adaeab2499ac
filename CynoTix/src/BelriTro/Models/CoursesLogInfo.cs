/*
 * Pairs a course session with Enabled and Subscribed flags; ActionTitle picks the subscribe or
 * unsubscribe label from Subscribed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;

namespace BelriTro.Models
{
    public class CoursesLogInfo
    {
        public CoursesLog CoursesLog { get; set; }


        public String ActionTitle => Subscribed ? "DISISCRIZIONE CORSO" : "ISCRIZIONE CORSO";


        public bool Enabled { get; set; }


        public bool Subscribed { get; set; }

    }
}
