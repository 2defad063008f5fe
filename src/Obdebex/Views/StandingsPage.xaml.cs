/*
 * Code-behind for a standings page that creates a StandingViewModel as its binding context, passes
 * the page's appearing event to it, reloads items when the search text is cleared, and switches
 * the shown division through three buttons. The selected division's button is gray and the other
 * two are black, and the constructor shows Masters as selected before any click.
 */
using System;
using Obdebex.ViewModels;
using Xamarin.Forms;

namespace Obdebex.Views
{
    public partial class StandingsPage : ContentPage
    {
        /// <summary>
        /// Kept in a field so the handlers can reach the view model without casting BindingContext.
        /// </summary>
        StandingViewModel _viewModel;

        public StandingsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new StandingViewModel();
            buttonMasters.BackgroundColor = Color.Gray;
            buttonSeniors.BackgroundColor = Color.Black;
            buttonJuniors.BackgroundColor = Color.Black;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }


        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only empty or whitespace text starts a reload; any other text does nothing here.
            if (string.IsNullOrWhiteSpace(((SearchBar)sender).Text))
            {
                var vm = (StandingViewModel)BindingContext;
                if (vm.LoadItemsCommand.CanExecute(null))
                {
                    vm.LoadItemsCommand.Execute(null);
                }
            }
        }

        void OnButtonMClicked(object sender, EventArgs args)
        {
            // Each division handler passes its own name to setDivision, then grays its button and
            // turns the other two black.
            _viewModel.setDivision("Masters");
            buttonMasters.BackgroundColor = Color.Gray;
            buttonSeniors.BackgroundColor = Color.Black;
            buttonJuniors.BackgroundColor = Color.Black;
        }

        void OnButtonSClicked(object sender, EventArgs args)
        {
            _viewModel.setDivision("Seniors");
            buttonSeniors.BackgroundColor = Color.Gray;
            buttonMasters.BackgroundColor = Color.Black;
            buttonJuniors.BackgroundColor = Color.Black;
        }

        void OnButtonJClicked(object sender, EventArgs args)
        {
            _viewModel.setDivision("Juniors");
            buttonJuniors.BackgroundColor = Color.Gray;
            buttonSeniors.BackgroundColor = Color.Black;
            buttonMasters.BackgroundColor = Color.Black;
        }
    }
}
