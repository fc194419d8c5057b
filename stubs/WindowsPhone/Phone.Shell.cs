// Stand-in for the phone: its app bar, system tray, application service and launchers. A launcher prints what
// it would open and opens nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WindowsPhone;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode
    {
        Default,
        Minimized
    }

    public class ApplicationBar
    {
        public ApplicationBar()
        {
            Buttons = new List<object>();
            MenuItems = new List<object>();
        }

        public ApplicationBarMode Mode { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Here the icon button derives from the menu item, so Tap can look up both by their text. In
    /// the phone's library the two are separate classes that share only interfaces.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }

    public class ProgressIndicator
    {
        public string Text { get; set; }
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
    }

    public static class SystemTray
    {
        public static ProgressIndicator ProgressIndicator { get; set; }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Launcher.Print(this);
        }
    }

    // With no ContentIdentifier, the review page of this app.
    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Launcher.Print(this);
        }
    }

    public class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Launcher.Print(this);
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }

        public void Show()
        {
            Launcher.Print(this);
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Launcher.Print(this);
        }
    }

    public class ShareLinkTask
    {
        public Uri LinkUri { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }

        public void Show()
        {
            Launcher.Print(this);
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    // Stand-in for the ad control: it keeps its ids and shows no ad.
    public class AdControl : System.Windows.FrameworkElement
    {
        /// <summary>
        /// isAutoRefreshEnabled is dropped in this stub. The real ad control keeps it in its
        /// IsAutoRefreshEnabled property.
        /// </summary>
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled)
        {
            ApplicationId = applicationId;
            AdUnitId = adUnitId;
        }

        public string ApplicationId { get; private set; }
        public string AdUnitId { get; private set; }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    // Stand-in for the phone's pictures: a Pictures folder under the current directory.
    public class MediaLibrary : IDisposable
    {
        /// <summary>
        /// This stub returns nothing, where the XNA library returns the saved Picture. The file is
        /// name plus ".jpg", and a second save under the same name replaces the first.
        /// </summary>
        public void SavePicture(string name, System.IO.Stream source)
        {
            string path = System.IO.Path.GetFullPath(System.IO.Path.Combine("Pictures", name + ".jpg"));
            System.IO.Directory.CreateDirectory("Pictures");
            using (var file = System.IO.File.Create(path))
            {
                source.CopyTo(file);
            }
            Console.WriteLine("picture saved: " + path);
        }

        public void Dispose()
        {
        }
    }
}

namespace System.Net
{
    // The phone's HttpUtility, handed on to the framework's.
    public static class HttpUtility
    {
        public static string HtmlDecode(string html)
        {
            return WebUtility.HtmlDecode(html);
        }
    }
}

namespace WindowsPhone
{
    internal static class Launcher
    {
        // "launcher: EmailComposeTask To=...; Subject=...", the values that the app set.
        internal static void Print(object task)
        {
            var values = task.GetType().GetProperties()
                .Where(p => p.GetValue(task) != null)
                .Select(p => p.Name + "=" + p.GetValue(task));
            Console.WriteLine(("launcher: " + task.GetType().Name + " " + string.Join("; ", values)).TrimEnd());
        }
    }
}
