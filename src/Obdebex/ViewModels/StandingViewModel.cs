/*
 * Loads and shows a tournament's standings for one division, with name search and a country
 * filter. Shell navigation supplies the tournament id, name, division and game type;
 * ExecuteLoadItemsCommand downloads the division JSON when none is loaded into the App's shared
 * currentStanding string, then parses it into StandingItem rows filtered by sSearch and
 * sCountryFilter. setDivision replaces that string with another division's file and reloads.
 * PlayerViewModel reads the same currentStanding, so a player page shows matches from whichever
 * division was last loaded here.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

using Obdebex.Models;
using Obdebex.Views;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Windows.Input;
using System.Globalization;

namespace Obdebex.ViewModels
{
    [QueryProperty(nameof(Name), nameof(Name))]
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
    [QueryProperty(nameof(Division), nameof(Division))]
    [QueryProperty(nameof(GameType), nameof(GameType))]

    public class StandingViewModel : BaseViewModel
    {
        private StandingItem _selectedItem;
        #region Class Members

        /// <summary>
        /// Empty means no filter; sCountryFilter is toggled by flag taps, while sSearch holds text
        /// only during one SearchCommand call.
        /// </summary>
        private string sCountryFilter = "";
        private string sSearch = "";
        private string sDivision { get; set; }
        public string itemId { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Guards against overlapping loads: while one ExecuteLoadItemsCommand runs, further calls
        /// return at once.
        /// </summary>
        private bool ExecuteLoad;


        #endregion Class Members
        #region Constructors

        /// <summary>
        /// Also empties the shared currentStanding so the first load fetches this tournament's file
        /// rather than reusing another's.
        /// </summary>
        public StandingViewModel()
        {
            Items = new ObservableCollection<StandingItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<StandingItem>(OnItemSelected);
            FlagTapped = new Command<StandingItem>(OnFlagSelected);
            ((App)Xamarin.Forms.Application.Current).currentStanding = "";
        }

        #endregion Constructors
        #region Properties

        public ObservableCollection<StandingItem> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command AddItemCommand { get; }
        public Command<StandingItem> ItemTapped { get; }
        public Command<StandingItem> FlagTapped { get; }

        public string GameType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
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
        public string Division
        {
            get
            {
                return sDivision;
            }
            set
            {
                sDivision = value;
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
        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds BaseUrl + standings/ (TCG) or standingsVGC/ (any other type) +
        /// id/division-lower/id_Division.json, e.g. TCG, id X, Seniors gives
        /// standings/X/seniors/X_Seniors.json. A failed download sets currentStanding to null,
        /// which the load does not refetch, so the list comes up empty. The reload is skipped if
        /// another load is still running.
        /// </summary>
        public async void setDivision(string division)
        {
            Console.WriteLine("setDivision {0}", division);
            sDivision = division;
            string url = App.BaseUrl;
            if (type == "TCG")
                url = url + "standings/";
            else
                url = url + "standingsVGC/";
            url = url + itemId;
            url = url + "/";
            url = url + sDivision.ToLower();
            url = url + "/";
            url = url + itemId;
            url = url + "_" + sDivision + ".json";

            using (HttpClient client = new HttpClient())
            {
                var parent = ((App)Xamarin.Forms.Application.Current);
                try
                {
                    string result = await client.GetStringAsync(url);
                    parent.currentStanding = result;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    parent.currentStanding = null;
                }
            }

            LoadItemsCommand.Execute(null);
        }

        /// <summary>
        /// Rebuilds Items from currentStanding, first downloading the Masters file when the string
        /// is empty, as the constructor leaves it.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            if (ExecuteLoad)
                return;
            ExecuteLoad = true;
            Title = name;

            Console.WriteLine("ExecuteLoadItemsCommand from StandingViewModel");

            IsBusy = true;
            if (((App)Xamarin.Forms.Application.Current).currentStanding == "")
            {
                // The default download always uses Masters and overwrites the Division given in
                // navigation.
                sDivision = "Masters";
                string url = App.BaseUrl;
                if (type == "TCG")
                    url = url + "standings/";
                else
                    url = url + "standingsVGC/";
                url = url + itemId;
                url = url + "/";
                url = url + sDivision.ToLower();
                url = url + "/";
                url = url + itemId;
                url = url + "_" + sDivision + ".json";
                using (HttpClient client = new HttpClient())
                {
                    var parent = ((App)Xamarin.Forms.Application.Current);
                    try
                    {
                        string result = await client.GetStringAsync(url);
                        parent.currentStanding = result;
                    }
                    catch (Exception ex)
                    { Console.WriteLine(ex.Message); }
                }
            }

         
            try
            {
                Console.WriteLine("Items.Clear");
                Items.Clear();

                try
                {

                    JArray myJsonArray = null;
                    try
                    {
                        Console.WriteLine("JArray.Parse");
                        myJsonArray = JArray.Parse(((App)Xamarin.Forms.Application.Current).currentStanding);
                    }
                    catch(Exception ex)
                    { Console.WriteLine(ex.Message); }

                    // If parsing failed, myJsonArray is null and this loop throws into the logging
                    // catch, leaving Items empty.
                    foreach (var d in myJsonArray)
                    {
                        // The placing doubles as the row Id that the player page looks up.
                        int standing = d["placing"].ToObject<int>();

                        // Compares upper-cased, accent-stripped text, so a search for "jose"
                        // matches "José".
                        if (sSearch.Length == 0 || RemoveDiacritics(d["name"].ToString().ToUpper()).Contains(RemoveDiacritics(sSearch.ToUpper())))
                        {
                            // Names carry the country as a " [XX]" suffix, so the filter looks for
                            // the bracketed code in the raw name. Points are wins times 3 plus
                            // ties, e.g. record 4-1-2 gives 14.
                            if (sCountryFilter.Length == 0 || d["name"].ToString().Contains("["+sCountryFilter+"]"))
                                Items.Add(new StandingItem(
                                    standing.ToString(),
                                    GetName(d["name"].ToString()),
                                    standing,
                                    GetCountry(d["name"].ToString()),
                                    d["record"]["wins"].ToString() + "-" + d["record"]["losses"].ToString() + "-" + d["record"]["ties"].ToString(),
                                    d["record"]["wins"].ToObject<int>() * 3 + d["record"]["ties"].ToObject<int>(),
                                    d["drop"].ToObject<int>(),
                                    d["resistances"]["opp"].ToObject<double>(),
                                    d["resistances"]["oppopp"].ToObject<double>()));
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
                IsBusy = false;

            }
            // Released last so the next load can run.
            ExecuteLoad = false;
        }

        /// <summary>
        /// Returns the text before the first " [", e.g. "First Last [FR]" gives "First Last"; a
        /// name without the marker comes back whole.
        /// </summary>
        public string GetName(string s)
        {
            try
            {
                int posFlag = s.IndexOf(" [");
                if (posFlag >= 0)
                    return s.Substring(0, posFlag);
            }
            catch (Exception ex)
            { Console.WriteLine(ex.Message); }
            return s;
        }
        /// <summary>
        /// Returns the text between " [" and the next "]", e.g. "First Last [FR]" gives "FR".
        /// Without " [", IndexOf is called with start -1 and throws, the catch logs it, and the
        /// whole name is returned; an empty bracket also returns the whole name.
        /// </summary>
        public string GetCountry(string s)
        {
            try
            {
                int posFlag = s.IndexOf(" [");
                int posFlagEnd = s.IndexOf("]", posFlag);
                if (posFlag >= 0 && posFlagEnd >=0 && (posFlagEnd-(posFlag+2))>0)
                    return s.Substring(posFlag+2, posFlagEnd - (posFlag+2));
            }
            catch (Exception ex)
            { Console.WriteLine(ex.Message); }
            return s;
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
        /// FormD splits accented letters into a base letter plus combining marks; dropping the
        /// NonSpacingMark characters and recomposing turns é into e. Letters with no decomposition,
        /// such as ø, stay as they are.
        /// </summary>
        private static string RemoveDiacritics(string text)
        {
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder(normalizedString.Length);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
        #endregion Methods

        #region Public Properties and Methods
        /// <summary>
        /// Each set calls OnItemSelected, even when unchanged; null is ignored there.
        /// </summary>
        public StandingItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Passes the row's placing as ItemId; PlayerViewModel runs its name lookup only when that
        /// value is 0.
        /// </summary>
        async void OnItemSelected(StandingItem item)
        {
            if (item == null)
                return;

            // This will push the PlayersPage onto the navigation stack
            await Shell.Current.GoToAsync($"{nameof(PlayersPage)}?{nameof(PlayerViewModel.ItemId)}={item.Id}");
        }

        /// <summary>
        /// Tapping the flag of the active country clears the filter, and any other flag switches to
        /// that country; the list reloads at once.
        /// </summary>
        async void OnFlagSelected(StandingItem item)
        {
            if (item == null)
                return;
            if (sCountryFilter == item.Country)
                sCountryFilter = "";
            else
                sCountryFilter = item.Country;
            LoadItemsCommand.Execute(null);
            
        }

        private ICommand _searchCommand;
        /// <summary>
        /// Created on first access and cached. sSearch is reset right after Execute returns, so the
        /// text filters only a load that reaches its filtering step without awaiting a download,
        /// and the next reload (such as a flag tap) shows every name again.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand
                    ?? (_searchCommand = new Command<string>((text) => {
                        sSearch = text;
                        LoadItemsCommand.Execute(null);
                        sSearch = "";
                    }));
            }
        }
        #endregion Public Properties and Methods
    }
}
