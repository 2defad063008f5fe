/*
 * Shows one player's matches round by round, read from the standings JSON that StandingViewModel
 * already downloaded into the App's currentStanding string. Shell navigation fills ItemId (a
 * placing) and, when arriving from a tapped opponent, Name, NameOpp and Round through the query
 * attributes. LoadItemsCommand parses that JSON, resolves the player entry and fills Items with
 * one PlayerItem per opponent entry in each round. Tapping a row navigates again for that
 * opponent, so the player pages chain from opponent to opponent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Obdebex.Models;
using Obdebex.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Obdebex.ViewModels
{
    /// <summary>
    /// Query names equal the property names, so the route strings built in OnItemSelected set these
    /// setters directly.
    /// </summary>
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
    [QueryProperty(nameof(NameOpp), nameof(NameOpp))]
    [QueryProperty(nameof(Name), nameof(Name))]
    [QueryProperty(nameof(Round), nameof(Round))]
    public class PlayerViewModel : BaseViewModel
    {
        private PlayerItem _selectedItem;
        public string itemId { get; set; }
        public string nameOpp { get; set; }
        public string name { get; set; }
        public string round { get; set; }
        public string ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
            }
        }
        public string Round
        {
            get
            {
                return round;
            }
            set
            {
                round = value;
            }
        }
        public string NameOpp
        {
            get
            {
                return nameOpp;
            }
            set
            {
                nameOpp = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public ObservableCollection<PlayerItem> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<PlayerItem> ItemTapped { get; }

        public PlayerViewModel()
        {
            Items = new ObservableCollection<PlayerItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<PlayerItem>(OnItemSelected);
        }

        /// <summary>
        /// Rebuilds Items from currentStanding; every failure (unparsable text, unknown name or
        /// placing) ends in a logged exception with Items left empty.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                Items.Clear();

                try
                {
                    JArray myJsonArray = null;
                    try
                    {
                        // If parsing fails, myJsonArray stays null and the lookups below throw
                        // into the logging catch.
                        myJsonArray = JArray.Parse(((App)Xamarin.Forms.Application.Current).currentStanding);

                    }
                    catch (Exception ex)
                    { Console.WriteLine(ex.Message); }

                    // ItemId 0 means a tapped opponent whose placing is unknown: find the entry
                    // named Name, take its Round-th round, and if that round lists NameOpp, use
                    // the entry's placing. E.g. Name=player B, Round=3, NameOpp=player A: B's
                    // third round lists A, so itemId becomes B's placing.
                    if(itemId=="0")
                    {
                        bool found = false;
                        foreach (var d in myJsonArray)
                        {

                            if (d["name"].ToString() == name)
                            {
                                // Rounds count from 1 to match the Round text, which came from the
                                // counter c below.
                                int e = 1;
                                
                                foreach (var t in d["rounds"])
                                {
                                    if(e.ToString() == round)
                                    {
                                        foreach (var s in t)
                                        {
                                            if (s["name"].ToString() == nameOpp)
                                            {
                                                found = true;
                                                itemId = d["placing"].ToString();
                                                // This break leaves only the innermost loop; the
                                                // found checks after it stop the round and entry
                                                // loops too.
                                                break;
                                            }
                                        }
                                    }
                                    if (found)
                                        break;

                                    e = e + 1;
                                }
                               
                            } 
                            if (found)
                                break;
                        }
                    }

                    // If no entry has this placing, o is null and the next line throws into the
                    // logging catch, leaving Title unchanged.
                    var o = myJsonArray.Children<JObject>().FirstOrDefault(x => x["placing"].ToString() == itemId);
                    Title = o["name"].ToString();

                    int c = 1;

                    {
                        
                            // Each round holds a list of entries, and each entry becomes a row
                            // tagged with round number c; Placement is passed as 0, which later
                            // marks the tapped row for the name lookup above.
                            foreach (var r in o["rounds"])
                            {


                                foreach (var n in r)
                                {

                                    Items.Add(new PlayerItem(0, c.ToString(), n["name"].ToString(), n["result"].ToString(), n["table"].ToString()));
                                }
                                c = c + 1;
                            }

                    }
                }
                catch (Exception ex)
                { Console.WriteLine(ex.Message); }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Reset whatever happened above, so the busy indicator stops even after a failure.
                IsBusy = false;

            }
        }

        /// <summary>
        /// Marks the page busy and clears the selection left from the last tap.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
            SelectedItem = null;
        }

        /// <summary>
        /// Each set calls OnItemSelected, even when the value is unchanged; null is ignored there,
        /// so clearing never navigates.
        /// </summary>
        public PlayerItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Navigates to PlayersPage for the tapped opponent: ItemId gets the row's Placement (0,
        /// triggering the name lookup), NameOpp the current player's name from Title, and Round the
        /// row's round.
        /// </summary>
        async void OnItemSelected(PlayerItem item)
        {
            if (item == null)
                return;

            // This will push the PlayersPage onto the navigation stack
            await Shell.Current.GoToAsync($"{nameof(PlayersPage)}?{nameof(PlayerViewModel.ItemId)}={item.Placement}&{nameof(NameOpp)}={Title}&{nameof(Name)}={item.Name}&{nameof(Round)}={item.Round}");
        }
    }
}
