/*
 * Xamarin.Forms page that creates its own TournamentsViewModel as the binding context and notifies
 * it every time the page appears.
 */
using System.ComponentModel.Design;
using Obdebex.ViewModels;
using Xamarin.Forms;

namespace Obdebex.Views
{
    public partial class TournamentsPage : ContentPage
    {
        TournamentsViewModel _viewModel;

        public TournamentsPage()
        {
            InitializeComponent();

            // One instance is both kept and bound, so OnAppearing reaches the view model the XAML
            // displays.
            BindingContext = _viewModel = new TournamentsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
