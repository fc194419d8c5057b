// Stand-in for the phone: Silverlight's System.Windows types that the app uses. Nothing is rendered or laid out.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WindowsPhone;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// This stub's args carry only Handled. Silverlight's also carry the exception as
    /// ExceptionObject, so handlers here cannot tell which exception occurred.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
        public event MouseEventHandler MouseMove;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;

        // A finger put down in the middle of the screen, moved by dy and lifted.
        internal void Swipe(double dy)
        {
            var from = new Point(240, 400);
            var to = new Point(240, 400 + dy);
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs(from));
            MouseMove?.Invoke(this, new MouseEventArgs(to));
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs(to));
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> names;

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
        }

        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public event RoutedEventHandler Loaded;

        // Without a layout engine, an element takes the size it is given, else its parent's.
        public virtual double ActualWidth
        {
            get { return !double.IsNaN(Width) ? Width : Parent != null ? Parent.ActualWidth : 0; }
        }

        public virtual double ActualHeight
        {
            get { return !double.IsNaN(Height) ? Height : Parent != null ? Parent.ActualHeight : 0; }
        }

        public object FindName(string name)
        {
            object found = null;
            if (names != null)
            {
                names.TryGetValue(name, out found);
            }
            return found;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Application
    {
        internal bool closed;

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        // As on the phone, an exception that the app's code lets out goes to UnhandledException; one that
        // is not marked handled there ends the app.
        internal void RaiseUnhandledException(Exception exception)
        {
            if (exception is TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            var args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            Console.WriteLine("unhandled exception: " + exception.Message + (args.Handled ? " (handled)" : ""));
            if (!args.Handled)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        // The answer that the phone's input gave for the next box with a Cancel button.
        internal static MessageBoxResult answer = MessageBoxResult.OK;

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var result = MessageBoxResult.OK;
            // No box is shown and nothing waits for a user: an OKCancel box returns the preset
            // answer and resets it to OK, so each preset answer serves one box. On the phone, Show
            // blocks until the user picks a button.
            if (button == MessageBoxButton.OKCancel)
            {
                result = answer;
                answer = MessageBoxResult.OK;
            }
            Console.WriteLine("message box: " + messageBoxText + " -> " + result);
            return result;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
            Content = new Content();
        }

        public Settings Settings { get; private set; }
        public Content Content { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    // The screen, in portrait.
    public class Content
    {
        public double ActualWidth
        {
            // Fixed values; on the phone the content size follows the device's screen.
            get { return 480; }
        }

        public double ActualHeight
        {
            get { return 800; }
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        static int requests;
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        readonly AutoResetEvent queued = new AutoResetEvent(false);
        // Work of the stand-in's own that ends in a BeginInvoke.
        internal int pending;

        static Dispatcher()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void BeginInvoke(Action a)
        {
            // Nothing runs until RunUntilIdle drains the queue on its caller's thread. On the
            // phone the UI thread's message loop runs queued work by itself.
            queue.Enqueue(a);
            queued.Set();
        }

        // Runs the queued work on the calling thread, the phone's UI thread, until nothing is queued and no
        // download or HTTP request is left that could queue more.
        internal void RunUntilIdle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                Action action;
                while (queue.TryDequeue(out action))
                {
                    Phone.Raise(action);
                }
                bool busy = Volatile.Read(ref pending) > 0 || Volatile.Read(ref requests) > 0;
                if (!queued.WaitOne(busy ? 1000 : 50) && !busy)
                {
                    return;
                }
            }
        }

        // Counts the HTTP requests in flight, the app's own HttpWebRequests among them.
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener value)
            {
                if (value.Name == "HttpHandlerDiagnosticListener")
                {
                    value.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref requests);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref requests);
                }
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
