/*
 * Data holder for one printer alert. Severity, training level, group and code each come as a
 * number with a matching string, alongside identifiers, a location, a description and timing
 * values.
 */
using System;

namespace PritaVel.Entity
{
    public class Alerts
    {
        public int AId { get; set; }
        public string PId { get; set; }
        public string Oid { get; set; }
        /// <summary>
        /// Each numeric value and its ...String companion are separate auto-properties, so nothing
        /// keeps the pair consistent; whoever fills one has to fill the other.
        /// </summary>
        public int AlertSeverityLevel { get; set; }
        public string AlertSeverityLevelString { get; set; }
        public int AlertTrainingLevel { get; set; }
        public string AlertTrainingLevelString { get; set; }
        public int AlertGroup { get; set; }
        public string AlertGroupString { get; set; }
        public int AlertGroupIndex { get; set; }
        public int AlertLocation { get; set; }
        public int AlertCode { get; set; }
        public string AlertCodeString { get; set; }
        public string AlertDescription { get; set; }
        public long AlertTime { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ResolvedTime { get; set; }
    }
}
