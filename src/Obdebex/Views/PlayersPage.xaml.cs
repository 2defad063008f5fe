/*
 * Page code-behind that binds its own PlayerViewModel and notifies it each time the page appears.
 */
using Obdebex.Models;
using Obdebex.ViewModels;
using Xamarin.Forms;

namespace Obdebex.Views
{
    public partial class PlayersPage : ContentPage
    {
        PlayerViewModel _viewModel;
        public PlayersPage()
        {
            InitializeComponent();
            // Kept in a field so OnAppearing reaches this same bound instance.
            BindingContext = _viewModel = new PlayerViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();
        }
    }
}
