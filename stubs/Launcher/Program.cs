// Does Android's part for the Syriria app and no more: starts MainActivity as Android would, then stands in for
// the screen and touch in a terminal. Settings (SYRIRIA_BASE_ENDPOINT, SYRIRIA_GPS, SYRIRIA_PHOTO) are
// environment variables the app reads itself; NAME=value arguments set them for this run.
using System;
using System.Linq;
using System.Text;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace Syriria.Launcher
{
    public static class Program
    {
        private const string Help =
            "N: tap element N (or press button N of a dialog)   N text: type text into element N\n" +
            "scan text: hold a code reading text up to the camera scanner shown\n" +
            "sms text: an SMS reading text arrives   push title: body: a push message arrives\n" +
            "back: Back   sleep / resume: leave and return to the app   (empty line): show the screen again   quit";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // Only arguments holding = are read, split at the first =, so NAME=a=b sets NAME to
            // a=b; each becomes an environment variable of this process before the app is
            // launched.
            foreach (var setting in args.Where(a => a.Contains("=")))
            {
                var parts = setting.Split(new[] { '=' }, 2);
                Environment.SetEnvironmentVariable(parts[0], parts[1]);
            }
            Console.WriteLine($"SYRIRIA_BASE_ENDPOINT={Environment.GetEnvironmentVariable("SYRIRIA_BASE_ENDPOINT")}");
            Console.WriteLine(Help);
            NotificationManager.Notified += (sender, notification) => Console.WriteLine($"(notification) {notification.Title}: {notification.Text}");

            var screen = Screen.Launch(typeof(Syriria.Droid.Activities.MainActivity), interactive: true);
            Console.WriteLine(screen.Render());
            while (true)
            {
                Console.Write("> ");
                var line = Console.ReadLine();
                // End of input, quit or exit ends the run without Back, Sleep or any other
                // lifecycle step reaching the app.
                if (line == null || line.Trim() == "quit" || line.Trim() == "exit")
                {
                    break;
                }
                line = line.Trim();
                try
                {
                    var space = line.IndexOf(' ');
                    var head = space < 0 ? line : line.Substring(0, space);
                    if (line.Length == 0)
                    {
                        screen.WaitIdle();
                    }
                    else if (head == "scan" && space > 0)
                    {
                        screen.Scan(line.Substring(space + 1));
                    }
                    else if (head == "sms" && space > 0)
                    {
                        if (!screen.Sms(line.Substring(space + 1)))
                        {
                            Console.WriteLine("(no SMS Retriever of the app was listening)");
                        }
                    }
                    else if (head == "push" && space > 0)
                    {
                        var parts = line.Substring(space + 1).Split(new[] { ':' }, 2);
                        screen.Push(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : "");
                    }
                    else if (line == "back")
                    {
                        screen.Back();
                    }
                    else if (line == "sleep")
                    {
                        screen.Sleep();
                    }
                    else if (line == "resume")
                    {
                        screen.Resume();
                    }
                    else if (line == "help")
                    {
                        Console.WriteLine(Help);
                        // Help and unknown input skip the closed-app check and the redraw, so the
                        // screen is printed again only after an action or an empty line.
                        continue;
                    }
                    else if (int.TryParse(head, out var number))
                    {
                        if (space < 0)
                        {
                            screen.Tap(number);
                        }
                        else
                        {
                            screen.Type(number, line.Substring(space + 1));
                        }
                    }
                    else
                    {
                        Console.WriteLine("? " + Help);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + ex.Message);
                }
                if (ActivityThread.IsFinished)
                {
                    Console.WriteLine("(the app has closed)");
                    break;
                }
                Console.WriteLine(screen.Render());
            }
            return 0;
        }
    }
}
