// The app's start on the console device, as MainActivity starts it on Android: start the platform, load the app.
Xamarin.Forms.ConsoleDevice.Run(new Obdebex.App(), System.Console.In);
