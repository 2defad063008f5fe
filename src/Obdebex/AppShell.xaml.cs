/*
 * Builds the navigation shell, registering three page routes so they can be reached by name, and
 * lets callers show or hide the main tab bar.
 */
using System;
using Obdebex.Views;
using Xamarin.Forms;

namespace Obdebex
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
            Routing.RegisterRoute("TournamentsPage", typeof(TournamentsPage));
            Routing.RegisterRoute("StandingsPage", typeof(StandingsPage));
            Routing.RegisterRoute("PlayersPage", typeof(PlayersPage));
        }
        /// <summary>
        /// False hides the tab bar and true shows it again.
        /// </summary>
        public void ShowTab(Boolean b)
        {
            MainTabBar.IsVisible = b;
        }
    }
}
