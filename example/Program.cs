using System;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Controls;
using GoogleApp_7._1_;
using WindowsPhone;

namespace Example
{
    /// <summary>
    /// Plays the phone: launches the app as the phone does, then hands each command read from standard input to
    /// the page on screen through the stand-in, runs the Dispatcher until it is idle and prints the page on screen.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            App app = new App();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            // Navigate only queues the page load on the Dispatcher. Until this run there is no
            // page on screen, and a first command would find nothing to act on.
            Phone.RunUntilIdle();
            string line;
            // Closed is tested before ReadLine, so no further line is read once a back press has
            // closed the app. The loop also stops at end of input.
            while (!Phone.Closed && (line = Console.ReadLine()) != null)
            {
                // For "type txtSearch hello world", words is ["type", "txtSearch hello world"],
                // rest is "txtSearch hello world" and args is ["txtSearch", "hello world"]. The
                // text typed keeps its inner spaces. An empty line gives the command "".
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
                string[] args = rest.Split(new[] { ' ' }, 2);
                try
                {
                    Run(words[0], rest, args);
                }
                catch (Exception e)
                {
                    // This catches faults in the command itself, such as a missing argument (index
                    // out of range), an unknown element name or a number that does not parse. The
                    // next line is still read.
                    Console.WriteLine("error: " + e.Message);
                }
                Phone.RunUntilIdle();
                if (!Phone.Closed)
                {
                    Console.WriteLine("on screen: " + Phone.Page.GetType().FullName);
                }
            }
        }

        /// <summary>
        /// Commands that take a name plus a value read args. Commands that take one free value read
        /// rest, so it may contain spaces.
        /// </summary>
        private static void Run(string command, string rest, string[] args)
        {
            switch (command)
            {
                case "type":
                    Phone.Type(args[0], args.Length > 1 ? args[1] : string.Empty);
                    break;
                case "key":
                    Phone.Key(args[0], args[1]);
                    break;
                case "tap":
                    Phone.Tap(rest);
                    break;
                case "back":
                    Phone.Back();
                    break;
                case "answer":
                    // Only the exact word "cancel" gives Cancel; anything else, including no word,
                    // answers OK.
                    Phone.Answer(rest == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK);
                    break;
                case "link":
                    Phone.Link(rest);
                    break;
                case "notify":
                    Phone.Notify(rest);
                    break;
                case "fail":
                    Phone.Fail();
                    break;
                case "swipe":
                    Phone.Swipe(Number(rest));
                    break;
                case "pinch":
                    Phone.Pinch(Number(rest));
                    break;
                case "drag":
                    // Both numbers are required, as in "drag 30 -5"; one number alone throws and
                    // is reported by Main.
                    Phone.Drag(Number(args[0]), Number(args[1]));
                    break;
                case "turn":
                    // The orientation is matched by name without regard to case, so "turn
                    // landscapeleft" works.
                    Phone.Turn((PageOrientation)Enum.Parse(typeof(PageOrientation), rest, true));
                    break;
                case "show":
                    // Write and not WriteLine, since Show already ends each of its lines with a
                    // newline.
                    Console.Write(Phone.Show());
                    break;
                // A blank line does nothing here, but Main still runs the Dispatcher and prints
                // the page.
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command: " + command);
                    break;
            }
        }

        private static double Number(string text)
        {
            // The invariant culture makes "1.5" mean one and a half whatever the machine's
            // culture, where some cultures would read the dot otherwise.
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
