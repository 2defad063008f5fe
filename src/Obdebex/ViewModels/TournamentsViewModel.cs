/*
 * Lists tournaments for the TCG or VG section of the Shell, chosen from the current route's name.
 * ExecuteLoadItemsCommand downloads that section's tournaments.json, deserializes it into
 * Tournament objects and adds them, newest start first, as TournamentItem rows. Tapping a row
 * opens the standings page with the tournament id, name, game type and Masters as the division.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using Obdebex.Models;
using Obdebex.Views;
using System.Net.Http;
using Newtonsoft.Json;
using System.Linq;

namespace Obdebex.ViewModels
{

    public class TournamentsViewModel : BaseViewModel
    {
        private TournamentItem _selectedItem;
        /// <summary>
        /// Passed to StandingViewModel as GameType, where any value other than TCG selects the VGC
        /// folder.
        /// </summary>
        private string sType = "TCG";

        public ObservableCollection<TournamentItem> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<TournamentItem> ItemTapped { get; }

        public TournamentsViewModel()
        {
            if (Shell.Current.CurrentItem.CurrentItem.Route.Contains("VG"))
            {
                Title = "VG Tournaments";
                sType = "VG";
            }
            // Checked second, so here a route containing both TCG and VG ends up as TCG.
            if (Shell.Current.CurrentItem.CurrentItem.Route.Contains("TCG"))
            {
                Title = "TCG Tournaments";
                sType = "TCG";
            }
            Items = new ObservableCollection<TournamentItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<TournamentItem>(OnItemSelected);


        }

        async Task ExecuteLoadItemsCommand()
        {
            Console.WriteLine("ExecuteLoadItemsCommand from TournamentsViewModel");
            IsBusy = true;

            try
            {
                Items.Clear();
                string url = App.BaseUrl + "standings/tournaments.json";
                // Re-derived from the current route on each load; here a route containing VG takes
                // precedence, the reverse of the constructor.
                sType = "TCG";
                if (Shell.Current.CurrentItem.CurrentItem.Route.Contains("VG"))
                {
                    url = App.BaseUrl + "standingsVGC/tournaments.json";
                    sType = "VG";
                }

                using (HttpClient client = new HttpClient())
                {



                    // A failed download throws past the inner catch, which only handles JSON
                    // reader errors, into the outer one, leaving Items empty.
                    string result = await client.GetStringAsync(url);

                    try
                    {
                        var tournaments = JsonConvert.DeserializeObject<List<Tournament>>(result);
                        // Sorted descending by the start text, which gives newest first only for
                        // year-first date strings.
                        foreach (var row in tournaments.OrderByDescending(tournament => tournament.date.start).ToList())
                        {
                            string date = row.date.start + " - " + row.date.end;
                            string nbplayer = "";
                            // Counts are shown only when all three divisions are non-null, as "M:x
                            // - S:y - J:z"; otherwise Comment stays empty.
                            if(row.players.juniors!=null && row.players.seniors != null && row.players.masters != null)
                            {
                                nbplayer = "M:"+row.players.masters.ToString() + " - S:" + row.players.seniors.ToString() + " - J:" + row.players.juniors.ToString();
                            }
                            Items.Add(new TournamentItem(row.id, row.name, date, nbplayer));
                        }
                    }
                    catch (Newtonsoft.Json.JsonReaderException ex)
                    { Console.WriteLine(ex.Message); };
                       
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
            SelectedItem = null;
            
        }

        public TournamentItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Division is fixed to Masters, the same division StandingViewModel downloads on its first
        /// load.
        /// </summary>
        async void OnItemSelected(TournamentItem item)
        {
            if (item == null)
                return;

            // This will push the StandingsPage onto the navigation stack
            await Shell.Current.GoToAsync($"{nameof(StandingsPage)}?{nameof(StandingViewModel.ItemId)}={item.Id}&{nameof(StandingViewModel.Name)}={item.Name}&{nameof(StandingViewModel.Division)}=Masters&{nameof(StandingViewModel.GameType)}={sType}");
        }
    }
}
