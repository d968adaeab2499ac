/*
 * Pairs a subject with its latest measures, an HRLimit and a SignalRConnected flag, and can swap
 * one measure in place. Gender is a plain id and name pair.
 */
using BelriTro.Models;
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class Gender
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }



    public class SubjectslogWithLastMeasures
    {
        public Subjectslog Subjectslog { get; set; }

        public List<MeasuresLog> LastMeasures { get; set; }

        public MeasuresLimits HRLimit { get; set; }

        public bool SignalRConnected { get; set; }

        /// <summary>
        /// Replaces the first entry with the same MeasuresId. If none matches, the list is left
        /// unchanged and the new measure is not added.
        /// </summary>
        internal void ReplaceLastMeasure(MeasuresLog measure)
        {
            for (int i = 0; i < LastMeasures.Count; i++)
            {
                if(LastMeasures[i].MeasuresId == measure.MeasuresId)
                {
                    LastMeasures[i] = measure;
                    return;
                }
            }
        }
    }
}
