/*
 * Plain data shapes for the tournament list JSON, which TournamentsViewModel deserializes into a
 * List<Tournament> with Newtonsoft; property names mirror the JSON keys.
 */
namespace Obdebex.Models
{
    public class Date
    {
        /// <summary>
        /// Kept as raw text; the tournament list sorts by comparing these strings as text, which
        /// matches date order only if they are written year-first.
        /// </summary>
        public string start { get; set; }
        public string end { get; set; }
    }

    public class Players
    {
        /// <summary>
        /// Typed object so a number, text or null all deserialize; the list only null-checks these
        /// and calls ToString.
        /// </summary>
        public object juniors { get; set; }
        public object seniors { get; set; }
        public object masters { get; set; }
        public int? juniorsseniors { get; set; }
    }

    public class Tournament
    {
        public string id { get; set; }
        public string name { get; set; }
        public Date date { get; set; }
        public string tournamentStatus { get; set; }
        public int decklists { get; set; }
        public Players players { get; set; }
        public Winners winners { get; set; }
        public RoundNumbers roundNumbers { get; set; }
        public string lastUpdated { get; set; }
        public string rk9link { get; set; }
    }

    public class RoundNumbers
    {
        public int? juniors { get; set; }
        public int? seniors { get; set; }
        public int? masters { get; set; }
        public int? juniorsseniors { get; set; }
    }

    public class Winners
    {
        public string juniors { get; set; }
        public string seniors { get; set; }
        public string masters { get; set; }
        public string juniorsseniors { get; set; }
    }
}
