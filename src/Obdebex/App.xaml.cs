/*
 * Starts the Xamarin.Forms app: the constructor loads the XAML, makes the shell the main page and
 * clears the standing text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obdebex
{
    public partial class App : Application
    {
        public String currentStanding { get; set; }
        /// <summary>
        /// Evaluated on each read, so a set OBDEBEX_URL environment variable takes precedence over
        /// the fixed default address.
        /// </summary>
        public static String BaseUrl => Environment.GetEnvironmentVariable("OBDEBEX_URL") ?? "https://www.tournament-results.example/";
        public App()
        {
            InitializeComponent();

            MainPage = new AppShell();
            currentStanding = "";
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
