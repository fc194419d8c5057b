// Stand-in for the phone: its input and screen, for the host that plays the phone (example/ and the tests).
// Each input reaches the app only as the events that the app subscribed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public static class Phone
    {
        public static bool Closed
        {
            get { return Application.Current.closed; }
        }

        static PhoneApplicationFrame Frame
        {
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        public static PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Frame.Content; }
        }

        static IEnumerable<object> Named
        {
            get { return Page.names.Values; }
        }

        static WebBrowser Browser
        {
            get { return Named.OfType<WebBrowser>().First(); }
        }

        public static void RunUntilIdle()
        {
            Dispatcher.Current.RunUntilIdle();
        }

        public static void Type(string name, string text)
        {
            var box = (TextBox)Find(name);
            Raise(() => box.Text = text);
        }

        public static void Key(string name, string key)
        {
            var box = (TextBox)Find(name);
            var pressed = (Key)Enum.Parse(typeof(Key), key, true);
            Raise(() => box.RaiseKeyDown(pressed));
        }

        // A named button, or an app bar button or menu item by its text.
        public static void Tap(string nameOrText)
        {
            var target = Page.FindName(nameOrText);
            var bar = Page.ApplicationBar;
            if (target == null && bar != null)
            {
                target = bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                    .FirstOrDefault(i => i.Text == nameOrText);
            }
            var button = target as ButtonBase;
            var item = target as ApplicationBarMenuItem;
            if (button == null && item == null)
            {
                throw new ArgumentException("Nothing to tap: " + nameOrText);
            }
            Raise(() =>
            {
                if (button != null)
                {
                    button.OnClick();
                }
                else
                {
                    item.RaiseClick();
                }
            });
        }

        // The page may cancel; else back to the page before, or the app closes when none is left.
        public static void Back()
        {
            Raise(() =>
            {
                var e = new System.ComponentModel.CancelEventArgs();
                Page.BackKey(e);
                if (e.Cancel)
                {
                    return;
                }
                if (Frame.CanGoBack)
                {
                    Frame.GoBack();
                    return;
                }
                Application.Current.closed = true;
                Console.WriteLine("app closed");
                if (PhoneApplicationService.Current != null)
                {
                    PhoneApplicationService.Current.RaiseClosing();
                }
            });
        }

        // The answer for the next message box that has a Cancel button.
        public static void Answer(MessageBoxResult result)
        {
            MessageBox.answer = result;
        }

        // A link tapped on the browser's page.
        public static void Link(string url)
        {
            var browser = Browser;
            Raise(() => browser.Navigate(new Uri(url)));
        }

        // A message from the script of the browser's page.
        public static void Notify(string text)
        {
            var browser = Browser;
            Raise(() => browser.Notify(text));
        }

        // The browser's page failed to load.
        public static void Fail()
        {
            var browser = Browser;
            Raise(() => browser.Fail());
        }

        public static void Swipe(double dy)
        {
            var browser = Browser;
            Raise(() => browser.Swipe(dy));
        }

        public static void Pinch(double ratio)
        {
            var listener = GestureService.Find(Named);
            Raise(() => listener.Pinch(ratio));
        }

        public static void Drag(double dx, double dy)
        {
            var listener = GestureService.Find(Named);
            Raise(() => listener.Drag(dx, dy));
        }

        public static void Turn(PageOrientation orientation)
        {
            var page = Page;
            Raise(() => page.Orientation = orientation);
        }

        // The page on screen: each named element as it has text, content, source, tag, size and visibility,
        // then the app bar and the progress indicator.
        public static string Show()
        {
            var text = new StringBuilder("page: " + Page.GetType().FullName + Environment.NewLine);
            foreach (var pair in Page.names)
            {
                var parts = new List<string>();
                var o = pair.Value;
                if (o is TextBox)
                {
                    parts.Add("text=\"" + ((TextBox)o).Text + "\"");
                }
                if (o is TextBlock)
                {
                    parts.Add("text=\"" + ((TextBlock)o).Text + "\"");
                }
                if (o is ContentControl && ((ContentControl)o).Content is string)
                {
                    parts.Add("content=\"" + ((ContentControl)o).Content + "\"");
                }
                if (o is CheckBox)
                {
                    parts.Add("checked=" + ((CheckBox)o).IsChecked);
                }
                if (o is ApplicationBarMenuItem)
                {
                    parts.Add("text=\"" + ((ApplicationBarMenuItem)o).Text + "\"");
                }
                if (o is WebBrowser)
                {
                    parts.Add("source=" + ((WebBrowser)o).Source?.AbsoluteUri);
                }
                if (o is Image && ((Image)o).Source is BitmapImage)
                {
                    var bitmap = (BitmapImage)((Image)o).Source;
                    parts.Add("source=" + bitmap.UriSource + " (" + bitmap.state + ")");
                }
                if (o is CompositeTransform)
                {
                    var t = (CompositeTransform)o;
                    parts.Add(string.Format(CultureInfo.InvariantCulture, "scale={0}, centre={1},{2}", t.ScaleX, t.CenterX, t.CenterY));
                }
                var element = o as FrameworkElement;
                if (element != null)
                {
                    if (element.Tag != null)
                    {
                        parts.Add("tag=" + element.Tag);
                    }
                    if (!double.IsNaN(element.Width))
                    {
                        parts.Add(string.Format(CultureInfo.InvariantCulture, "size={0}x{1}", element.Width, element.Height));
                    }
                    parts.Add(element.Visibility.ToString().ToLowerInvariant());
                }
                text.AppendLine("  " + pair.Key + ": " + string.Join(", ", parts));
            }
            if (Page.ApplicationBar != null)
            {
                text.AppendLine("  app bar: " + Page.ApplicationBar.Mode);
            }
            var progress = SystemTray.ProgressIndicator;
            if (progress != null)
            {
                text.AppendLine("  progress indicator: " + (progress.IsVisible ? "visible" : "hidden"));
            }
            return text.ToString();
        }

        // The app's own code runs here; what it lets out goes to Application.UnhandledException.
        internal static void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Application.Current.RaiseUnhandledException(e);
            }
        }

        static object Find(string name)
        {
            var found = Page.FindName(name);
            if (found == null)
            {
                throw new ArgumentException("No element named " + name);
            }
            return found;
        }
    }
}
