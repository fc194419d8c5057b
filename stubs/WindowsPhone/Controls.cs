// Stand-in for the phone: Silverlight's controls, input and image types that the app uses. Nothing is drawn;
// a BitmapImage only downloads and checks its bytes.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            var element = item as FrameworkElement;
            if (element != null)
            {
                element.Parent = owner;
            }
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                var element = value as FrameworkElement;
                if (element != null)
                {
                    element.Parent = this;
                }
            }
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
        public bool? IsChecked { get; set; }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class TextBox : Control
    {
        public TextBox()
        {
            Text = string.Empty;
        }

        public string Text { get; set; }
        public event KeyEventHandler KeyDown;

        internal void RaiseKeyDown(Key key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = string.Empty;
        }

        public string Text { get; set; }
    }

    public class ProgressBar : Control
    {
    }

    public class Image : FrameworkElement
    {
        ImageSource source;

        public ImageSource Source
        {
            get { return source; }
            set
            {
                source = value;
                var bitmap = value as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.Attach();
                }
            }
        }
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None,
        Enter
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point position;

        public MouseEventArgs(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// In this stub relativeTo is ignored and the one stored point comes back for any element,
        /// while Silverlight gives the point relative to the element passed.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return position;
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(Point position)
            : base(position)
        {
        }
    }
}

namespace System.Windows.Media
{
    public class Transform : DependencyObject
    {
    }

    public class CompositeTransform : Transform
    {
        public CompositeTransform()
        {
            ScaleX = 1;
            ScaleY = 1;
        }

        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        // What the image holds: "loading", the bytes it opened with, or its failure.
        internal string state = "loading";

        public void SetSource(Stream streamSource)
        {
            var memory = new MemoryStream();
            streamSource.CopyTo(memory);
            Open(memory.ToArray());
        }

        internal virtual void Open(byte[] bytes)
        {
            if (!IsImage(bytes))
            {
                throw new NotSupportedException("The bytes are no PNG, JPEG, GIF or BMP image.");
            }
            state = bytes.Length + " bytes";
        }

        static bool IsImage(byte[] bytes)
        {
            byte[][] signatures =
            {
                new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' },
                new byte[] { 0xFF, 0xD8, 0xFF },
                new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8' },
                new byte[] { (byte)'B', (byte)'M' }
            };
            return signatures.Any(s => bytes.Length >= s.Length && bytes.Take(s.Length).SequenceEqual(s));
        }
    }

    public class BitmapImage : BitmapSource
    {
        static readonly HttpClient client = new HttpClient();
        Uri uriSource;
        bool attached;

        public BitmapImage(Uri uriSource)
        {
            this.uriSource = uriSource;
        }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (attached)
                {
                    Load();
                }
            }
        }

        internal override void Open(byte[] bytes)
        {
            base.Open(bytes);
            Dispatcher.BeginInvoke(() => ImageOpened?.Invoke(this, new RoutedEventArgs()));
        }

        // An image loads once an Image shows it.
        internal void Attach()
        {
            if (!attached)
            {
                attached = true;
                Load();
            }
        }

        // http and https by a plain GET; a relative address from the app's output folder.
        void Load()
        {
            var uri = uriSource;
            var dispatcher = Dispatcher;
            state = "loading";
            Interlocked.Increment(ref dispatcher.pending);
            Task.Run(async () =>
            {
                try
                {
                    byte[] bytes = uri.IsAbsoluteUri
                        ? await client.GetByteArrayAsync(uri)
                        : File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, uri.OriginalString.TrimStart('/')));
                    Open(bytes);
                }
                catch (Exception)
                {
                    state = "failed";
                    dispatcher.BeginInvoke(() => ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs()));
                }
                Interlocked.Decrement(ref dispatcher.pending);
            });
        }
    }
}
