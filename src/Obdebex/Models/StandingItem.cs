/*
 * One row of a tournament standings list, built by StandingViewModel from a parsed standings
 * entry; the constructor turns the raw numbers and country code into display text.
 */
using System;

namespace Obdebex.Models
{
    public class StandingItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Rank { get; set; }
        public string Country { get; set; }
        public string Record { get; set; }
        public int Points { get; set; }
        public string PointsText { get; set; }
        public int DropRound { get; set; }
        public string OppWinPercentage { get; set; }
        public string OppOppWinPercentage { get; set; }

        public string Comment { get; set; }
        public string CountryUrl { get; set; }
        public StandingItem(string id, string name, int rank, string country, string record, int points, int drop, double opp, double oppopp)
        {
            Id = id;
            Name = name;
            Rank = rank;
            Country = country;
            Record = record;
            Points = points;

            DropRound = drop;
            // opp is a fraction, so 0.6123 becomes "61.23%" (N2 rounds to two decimals with the
            // current culture's separators).
            OppWinPercentage = string.Format("{0:N2}%", opp * 100);
            OppOppWinPercentage = string.Format("{0:N2}%", oppopp * 100);
            Comment = country;
            // Points arrives already computed by the caller as wins times 3 plus ties.
            PointsText = Points.ToString()+"pts";
            // Flag image address built from the lower-cased country code, with UK mapped to gb,
            // e.g. FR gives .../fr.png.
            CountryUrl = "https://flagcdn.com/h60/" + (Country == "UK" ? "gb" : Country.ToLower()) + ".png";
        }
    }
}
