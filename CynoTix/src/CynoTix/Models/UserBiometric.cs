/*
 * User biometric profile (class, step lengths for walking, running and swimming, height, weight)
 * kept as named fields inside a subject's JSON BioPayload. UserBio reads the six fields out of a
 * subject, and SaveToUser writes them back under the same key names.
 */
using System.Collections.Generic;

using BelriTro.Helpers;

namespace CynoTix.Models
{
    public class UserBiometric
    {
        public string Class { get; set; }
        public double StepWalk { get; set; }
        public double StepRun { get; set; }
        public double StepSwim { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }


        /// <summary>
        /// Labels offered for Class; nothing here checks Class against this list.
        /// </summary>
        public static List<string> UserBioClassType { get; } = new List<string>() { "Normale", "Cardiopatico", "Diabetico" };

        public static UserBiometric UserBio(global::IxreLio.Models.Subjectslog subjectslog)
        {
            // A missing subject gives null, not an empty profile, so callers must check the
            // result.
            if (subjectslog == null)
                return null;

            // Each property is read with GetBioParam typed to match that property, using the same
            // keys SaveToUser writes.
            return new UserBiometric()
            {
                Class = subjectslog.GetBioParam<string>("Class"),
                StepWalk = subjectslog.GetBioParam<double>("StepWalk"),
                StepRun = subjectslog.GetBioParam<double>("StepRun"),
                StepSwim = subjectslog.GetBioParam<double>("StepSwim"),
                Height = subjectslog.GetBioParam<double>("Height"),
                Weight = subjectslog.GetBioParam<double>("Weight"),
            };
        }



        internal void SaveToUser(global::IxreLio.Models.Subjectslog subjectslog)
        {
            // The payload returned by AddJsonField for "Class" replaces BioPayload before the
            // other fields are added.
            subjectslog.BioPayload = DataFunctions.AddJsonField(subjectslog.BioPayload, "Class", Class);
            DataFunctions.AddJsonField(subjectslog.BioPayload, "StepWalk", StepWalk);
            DataFunctions.AddJsonField(subjectslog.BioPayload, "StepRun", StepRun);
            DataFunctions.AddJsonField(subjectslog.BioPayload, "StepSwim", StepSwim);
            DataFunctions.AddJsonField(subjectslog.BioPayload, "Height", Height);
            DataFunctions.AddJsonField(subjectslog.BioPayload, "Weight", Weight);
        }
    }
}
