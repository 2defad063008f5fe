/*
 * One entry of the tournament list: Id feeds the standings navigation, Dates holds the start-end
 * text and Comment the per-division player counts.
 */
namespace Obdebex.Models
{
    public class TournamentItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Dates { get; set; }
        public string Comment { get; set; }
        public TournamentItem(string id, string name, string dates, string comment)
        {
            Id = id;
            Name = name;
            Dates = dates;
            Comment = comment;
        }
    }
}
