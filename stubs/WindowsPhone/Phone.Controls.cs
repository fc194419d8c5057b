// Stand-in for the phone: its pages, frame, navigation, web browser and the toolkit's gestures. Pages come from
// the app's embedded XAML; the browser shows no page and fetches nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode navigationMode)
        {
            Uri = uri;
            NavigationMode = navigationMode;
        }

        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public void RemoveBackEntry()
        {
            frame.RemoveBackEntry();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        PortraitDown = 9,
        LandscapeLeft = 18,
        LandscapeRight = 34
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : ContentControl
    {
        PageOrientation orientation = PageOrientation.Portrait;

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        public PageOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (value != orientation)
                {
                    orientation = value;
                    OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(value));
                }
            }
        }

        // A page fills the screen, 480x800, turned with the phone.
        public override double ActualWidth
        {
            get { return IsLandscape ? 800 : 480; }
        }

        public override double ActualHeight
        {
            get { return IsLandscape ? 480 : 800; }
        }

        bool IsLandscape
        {
            get { return (orientation & PageOrientation.Landscape) != 0; }
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void BackKey(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<KeyValuePair<Uri, PhoneApplicationPage>> backStack = new Stack<KeyValuePair<Uri, PhoneApplicationPage>>();
        Uri source;

        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        // As on the phone, the navigation happens later, on the Dispatcher.
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Load(source));
            return true;
        }

        // "/Page.xaml?a=b": the page of the app's XAML at that path, with the query's values decoded.
        void Load(Uri source)
        {
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            var assembly = Application.Current.GetType().Assembly;
            var xaml = XamlLoader.Read(assembly, parts[0]);
            if (xaml == null)
            {
                var args = new NavigationFailedEventArgs(new InvalidOperationException("No XAML at " + parts[0]));
                NavigationFailed?.Invoke(this, args);
                if (!args.Handled)
                {
                    throw args.Exception;
                }
                return;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(xaml.Attribute(XamlLoader.X + "Class").Value));
            var query = new Dictionary<string, string>();
            foreach (string pair in (parts.Length > 1 ? parts[1] : string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                query[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
            }
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            if (Content != null)
            {
                backStack.Push(new KeyValuePair<Uri, PhoneApplicationPage>(this.source, (PhoneApplicationPage)Content));
            }
            Show(source, page, NavigationMode.New);
        }

        public void GoBack()
        {
            var entry = backStack.Pop();
            Show(entry.Key, entry.Value, NavigationMode.Back);
        }

        // As on the phone, an empty back stack has no entry to remove.
        public void RemoveBackEntry()
        {
            if (backStack.Count == 0)
            {
                throw new InvalidOperationException("The back stack is empty.");
            }
            backStack.Pop();
        }

        /// <summary>
        /// Only the page shown hears of the navigation here. The page being left gets no
        /// OnNavigatedFrom call, which the phone makes on the page it leaves.
        /// </summary>
        void Show(Uri source, PhoneApplicationPage page, NavigationMode mode)
        {
            this.source = source;
            Content = page;
            Console.WriteLine("page: " + source + " (" + page.GetType().FullName + ")");
            var e = new NavigationEventArgs(source, mode);
            page.NavigatedTo(e);
            page.RaiseLoaded();
            Navigated?.Invoke(this, e);
        }
    }

    public class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class WebBrowser : Control
    {
        Uri loading;

        public Uri Source { get; private set; }
        public bool IsScriptEnabled { get; set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<NotifyEventArgs> ScriptNotify;

        // Navigating may cancel; otherwise the page "loads" on the Dispatcher, unless it fails first.
        public void Navigate(Uri uri)
        {
            var e = new NavigatingEventArgs(uri);
            Navigating?.Invoke(this, e);
            if (e.Cancel)
            {
                return;
            }
            loading = uri;
            Dispatcher.BeginInvoke(() =>
            {
                if (loading == uri)
                {
                    loading = null;
                    Source = uri;
                    Console.WriteLine("browser: " + uri.AbsoluteUri);
                    Navigated?.Invoke(this, new NavigationEventArgs(uri, NavigationMode.New));
                }
            });
        }

        internal void Notify(string value)
        {
            ScriptNotify?.Invoke(this, new NotifyEventArgs(value));
        }

        internal void Fail()
        {
            loading = null;
            NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(new WebException("The page failed to load.")));
        }
    }

    // The toolkit's gestures: a listener set on an element in XAML.
    public static class GestureService
    {
        static readonly ConditionalWeakTable<DependencyObject, GestureListener> listeners = new ConditionalWeakTable<DependencyObject, GestureListener>();

        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            listeners.AddOrUpdate(obj, value);
        }

        internal static GestureListener Find(IEnumerable<object> elements)
        {
            GestureListener listener = null;
            elements.OfType<DependencyObject>().FirstOrDefault(o => listeners.TryGetValue(o, out listener));
            return listener;
        }
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        /// <summary>
        /// This stub raises only PinchStarted and one PinchDelta. The toolkit's listener also
        /// raises PinchCompleted when the gesture ends, and that event does not exist here.
        /// </summary>
        internal void Pinch(double distanceRatio)
        {
            PinchStarted?.Invoke(this, new PinchStartedGestureEventArgs());
            PinchDelta?.Invoke(this, new PinchGestureEventArgs(distanceRatio));
        }

        /// <summary>
        /// Only DragDelta fires, without the toolkit's DragStarted and DragCompleted. Direction
        /// comes from this one change, and a tie counts as horizontal: 5,-5 gives Horizontal, while
        /// 3,-4 gives Vertical.
        /// </summary>
        internal void Drag(double horizontalChange, double verticalChange)
        {
            var direction = Math.Abs(horizontalChange) >= Math.Abs(verticalChange) ? Orientation.Horizontal : Orientation.Vertical;
            DragDelta?.Invoke(this, new DragDeltaGestureEventArgs(horizontalChange, verticalChange, direction));
        }
    }

    public class PinchStartedGestureEventArgs : EventArgs
    {
    }

    public class PinchGestureEventArgs : EventArgs
    {
        public PinchGestureEventArgs(double distanceRatio)
        {
            DistanceRatio = distanceRatio;
        }

        public double DistanceRatio { get; private set; }
    }

    public class DragDeltaGestureEventArgs : EventArgs
    {
        public DragDeltaGestureEventArgs(double horizontalChange, double verticalChange, Orientation direction)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Direction = direction;
        }

        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public Orientation Direction { get; private set; }
    }
}
