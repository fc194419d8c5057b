/*
 * Shows one image full screen with pinch zoom and drag panning, and lets the user save it to the
 * media library or share its link. Navigation supplies an image URL and an optional thumbnail URL.
 * The thumbnail is shown first, and once it opens, the full image is downloaded through
 * RequestHelper and decoded into the same bitmap. content.Tag and imageUrl hold the addresses that
 * saving and sharing use, and both fall back to the thumbnail if the full image cannot be decoded.
 * ResetScale returns the ScaleTransform to 1, centred on the image, after loading, rotation and
 * each change of picture.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
namespace GoogleApp
{
    public partial class Photo : PhoneApplicationPage
    {
        /// <summary>
        /// Address shared by App_browser_Click; set from the query in OnNavigatedTo and replaced by
        /// the thumbnail address if the full image fails to decode.
        /// </summary>
        string imageUrl;
        Orientation orientation;
        /// <summary>
        /// Scale at the start of the current pinch; OnPinchDelta multiplies it by the gesture's
        /// distance ratio, so zoom is measured from where the pinch began rather than compounding
        /// on each delta.
        /// </summary>
        double initialScale;
        public Photo()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Photo_Loaded);
            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(Photo_OrientationChanged);
        }
        /// <summary>
        /// On rotation the zoom is cleared and the image area is resized to the new screen shape;
        /// landscape swaps the host's width and height, so a 480 by 800 host gives an image area
        /// 800 wide and 480 high.
        /// </summary>
        void Photo_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ResetScale();
            ApplicationBar.Mode = ApplicationBarMode.Minimized;
            if (e.Orientation == PageOrientation.Landscape || e.Orientation == PageOrientation.LandscapeLeft || e.Orientation == PageOrientation.LandscapeRight)
            {
                content.Width = Application.Current.Host.Content.ActualHeight;
                content.Height = Application.Current.Host.Content.ActualWidth;
            }
            else if (e.Orientation == PageOrientation.Portrait || e.Orientation == PageOrientation.PortraitUp || e.Orientation == PageOrientation.PortraitDown)
            {
                content.Width = Application.Current.Host.Content.ActualWidth;
                content.Height = Application.Current.Host.Content.ActualHeight;
            }
        }
        /// <summary>
        /// Sizes the image area to the host's width and height on first load; later rotations are
        /// handled by Photo_OrientationChanged.
        /// </summary>
        void Photo_Loaded(object sender, RoutedEventArgs e)
        {
            ResetScale();
            content.Width = Application.Current.Host.Content.ActualWidth;
            content.Height = Application.Current.Host.Content.ActualHeight;
        }
        /// <summary>
        /// One indicator per page instance, attached to the system tray in OnNavigatedTo;
        /// ShowImage, the download callbacks and the save handler all toggle it through SystemTray.
        /// </summary>
        ProgressIndicator progress = new Microsoft.Phone.Shell.ProgressIndicator();
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            SystemTray.ProgressIndicator = progress;
            SystemTray.ProgressIndicator.Text = string.Empty;
            SystemTray.ProgressIndicator.IsIndeterminate = true;
            SystemTray.ProgressIndicator.IsVisible = true;
            // imgurl is required, and a missing key throws; thumbnail is optional and defaults to
            // imgurl, in which case the same address is fetched twice, first by the bitmap and
            // then by the download.
            IDictionary<string, string> QueryDictionary = this.NavigationContext.QueryString;
            string url = imageUrl = QueryDictionary["imgurl"];
            string thumbnail = QueryDictionary.ContainsKey("thumbnail") ? QueryDictionary["thumbnail"] : QueryDictionary["imgurl"];
            ShowImage(url, thumbnail);
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// The bitmap starts from the thumbnail Uri, which must be absolute because new Uri(string)
        /// rejects a relative one; if that load fails, a packaged placeholder is shown, the
        /// indicator is hidden and no full-size download is tried.
        /// </summary>
        private void ShowImage(string url, string thumbnail)
        {
            SystemTray.ProgressIndicator.IsIndeterminate = true;
            SystemTray.ProgressIndicator.IsVisible = true;
            bool thumbnailLoaded = false;
            var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(thumbnail));
            bitmap.ImageFailed += (a, s) =>
            {
                this.content.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/no_preview.gif", UriKind.Relative));
                SystemTray.ProgressIndicator.IsVisible = false;
            };
            bitmap.ImageOpened += (e, ar) =>
            {
                ResetScale();
                // Both lambdas capture the flag, so only the first ImageOpened starts the
                // full-size download; any later ImageOpened on this bitmap only resets the scale.
                if (!thumbnailLoaded)
                {
                    thumbnailLoaded = true;
                    ControlLibrary.RequestHelper request = new ControlLibrary.RequestHelper();
                    request.OnRequestComplete += new EventHandler<ControlLibrary.RequestEventArg>((xsender, arg) =>
                    {
                        // Bitmap and tray changes are UI work, so they are queued onto the page's
                        // Dispatcher.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            if (arg.Result != null)
                            {
                                try
                                {
                                    // Decoding the downloaded stream into the bitmap already on
                                    // screen replaces the thumbnail in place; the zoom is reset
                                    // because the picture's size can change.
                                    bitmap.SetSource(arg.Result);
                                    ResetScale();
                                }
                                catch
                                {
                                    // If the download cannot be decoded, the thumbnail stays and
                                    // becomes the address for both saving (content.Tag) and
                                    // sharing (imageUrl).
                                    bitmap.UriSource = new Uri(thumbnail);
                                    content.Tag = thumbnail;
                                    imageUrl = thumbnail;
                                }
                                // The stream is disposed once either branch has finished with it.
                                arg.Result.Dispose();
                            }
                            // A null result leaves the thumbnail showing; either way the indicator
                            // is hidden.
                            SystemTray.ProgressIndicator.IsVisible = false;
                        });
                    });
                    request.MakeRequest(url, null);
                }
            };
            content.Source = bitmap;
            content.Tag = url;
            title.Text = System.IO.Path.GetFileName(url);
        }
        /// <summary>
        /// Downloads content.Tag again instead of reusing the displayed bitmap, and saves the bytes
        /// under a name built from the current UTC tick count, so two saves made at different ticks
        /// get different names.
        /// </summary>
        private void more_App_Click(object sender, EventArgs e)
        {
            SystemTray.ProgressIndicator.IsVisible = true;
            string imgUrl = Convert.ToString(content.Tag);
            ControlLibrary.RequestHelper request = new ControlLibrary.RequestHelper();
            request.OnRequestComplete += new EventHandler<ControlLibrary.RequestEventArg>((xsender, arg) =>
            {
                // SavePicture runs on the request's completion thread; only the message box and
                // the indicator go back to the UI thread. A failed download saves nothing.
                if (arg.Result == null)
                {
                    this.Dispatcher.BeginInvoke(() => SystemTray.ProgressIndicator.IsVisible = false);
                    return;
                }
                using (Microsoft.Xna.Framework.Media.MediaLibrary library = new Microsoft.Xna.Framework.Media.MediaLibrary())
                {
                    //no check for duplicacy, since this is an added overhead and slows down the saving process.
                    //if a duplicate exists, the new image is saved with a suffix.
                    library.SavePicture("GooleImageSearch_" + DateTime.UtcNow.Ticks.ToString(), arg.Result);
                    arg.Result.Dispose();
                    //back to UI thread
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show("Image Saved");
                        SystemTray.ProgressIndicator.IsVisible = false;
                    });
                }
            });
            request.MakeRequest(imgUrl, null);
        }
        /// <summary>
        /// Shares imageUrl, which is the full-size address unless ShowImage fell back to the
        /// thumbnail; the link's file name becomes the share title.
        /// </summary>
        private void App_browser_Click(object sender, EventArgs e)
        {
            ShareLinkTask shareLinkTask = new ShareLinkTask();
            shareLinkTask.LinkUri = new Uri(imageUrl);
            shareLinkTask.Title = System.IO.Path.GetFileName(shareLinkTask.LinkUri.ToString());
            shareLinkTask.Message = "Share From Google Search Windows Phone App";
            shareLinkTask.Show();
        }
        /// <summary>
        /// Puts the zoom back to 1 with its centre in the middle of the image's laid-out size;
        /// before the first layout ActualWidth and ActualHeight are 0, which leaves the centre at
        /// the top-left corner.
        /// </summary>
        private void ResetScale()
        {
            transform.ScaleX = 1.0;
            transform.ScaleY = 1.0;
            transform.CenterX = content.ActualWidth / 2;
            transform.CenterY = content.ActualHeight / 2;
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            initialScale = transform.ScaleX;
        }

        /// <summary>
        /// Scales outside 1 to 3 are ignored rather than clamped, so the last accepted scale stays:
        /// from initialScale 1.5, a ratio of 2 gives 3 and is applied, while 2.1 gives 3.15 and is
        /// dropped.
        /// </summary>
        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            double newScale = initialScale * e.DistanceRatio;
            if (newScale >= 1 && newScale <= 3)
            {
                transform.ScaleX = newScale;
                transform.ScaleY = newScale;
            }
        }

        /// <summary>
        /// Panning moves the scale centre against the finger, held within 0 and the panel size. A
        /// centre past the image width (across) or height (down) times the scale is pulled back to
        /// that value.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // Dragging 30 pixels to the right moves CenterX from 200 to 170.
            transform.CenterX -= e.HorizontalChange;
            transform.CenterY -= e.VerticalChange;

            // The checks form one else-if chain, so the image-size limit applies only when the
            // centre is inside the panel: in a 480-wide panel with content.Width 200 and ScaleX 2,
            // a centre of 450 is cut to 400.
            if (transform.CenterX < 0)
            {
                transform.CenterX = 0;
            }
            else if (transform.CenterX > ContentPanel.ActualWidth)
            {
                transform.CenterX = ContentPanel.ActualWidth;
            }
            else if (transform.CenterX > content.Width * transform.ScaleX)
            {
                transform.CenterX = content.Width * transform.ScaleX;
            }

            if (transform.CenterY < 0)
            {
                transform.CenterY = 0;
            }
            else if (transform.CenterY > ContentPanel.ActualHeight)
            {
                transform.CenterY = ContentPanel.ActualHeight;
            }
            else if (transform.CenterY > content.Height * transform.ScaleY)
            {
                transform.CenterY = content.Height * transform.ScaleY;
            }
            orientation = e.Direction;
        }
    }
}
