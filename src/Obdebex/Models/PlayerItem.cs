/*
 * One row of a player's round-by-round match list, built by PlayerViewModel from each opponent
 * entry; the constructor also picks the row's display colors from the result code.
 */
using Xamarin.Forms;

namespace Obdebex.Models
{
    public class PlayerItem
    {
        public int Placement { get; set; }
        public string Round { get; set; }
        public string Name { get; set; }
        public string Result { get; set; }

        public string Table { get; set; }

        public string backgroundcolor { get; set; }

        public string textcolor { get; set; }

        public PlayerItem(int placement, string round, string name, string result, string table)
        {
            Placement = placement;
            Round = round;
            Name = name;
            Result = result;
            Table = table;
            // W, T and L get win, tie and loss color names; any other code leaves both color
            // properties null.
            if(Result == "W")
            {
                backgroundcolor = "LimeGreen";
                textcolor = "White";
            }
            if (Result == "T")
            {
                backgroundcolor = "Wheat";
                textcolor = "Black";
            }
            if (Result == "L")
            {
                backgroundcolor = "Tomato";
                textcolor = "White";
            }
        }
    }
}
