/*
 * Hosts Google search in a WebBrowser control, with its own back, forward and refresh history, a
 * choice of web, image or video results, and links that hand images to the Photo page.
 * OnNavigatedTo starts the first search from the q query value, and Navigate builds the search URL
 * for SearchUnit. browser_Navigating diverts image addresses to Photo, and browser_Navigated
 * records new pages in Urls at pageCount. The app bar buttons move pageCount and set
 * navigationMode before navigating, so that their loads are not recorded again. Script messages
 * from the page supply image metadata and clicks, and the direction of a vertical swipe shows or
 * hides the result-type links and the full app bar.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Controls;
using ControlLibrary.DataModel;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GoogleApp_7._1_.Resources;

namespace GoogleApp
{
    /// <summary>
    /// Numbered from 1; SearchUnit holds one of these, and Navigate picks the result type from it.
    /// </summary>
    public enum SearchResult
    { Web = 1, Images = 2, Video = 3 };
    public partial class Search : PhoneApplicationPage
    {
        /// <summary>
        /// Own history list for the back and forward buttons. pageCount is the count of entries up
        /// to and including the page shown, so that page is Urls[pageCount - 1].
        /// </summary>
        private List<Uri> Urls = new List<Uri>();
        /// <summary>
        /// Stays New unless a back, forward or refresh button started the load; browser_Navigated
        /// and browser_NavigationFailed both reset it to New, so it covers a single navigation.
        /// </summary>
        NavigationMode navigationMode = NavigationMode.New;
        int pageCount = 0;
        public Search()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Search_Loaded);
            browser.Navigating += new EventHandler<NavigatingEventArgs>(browser_Navigating);
            browser.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(browser_NavigationFailed);
            browser.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(browser_Navigated);
            // An 80 by 480 ad banner is created in code with ids from the app resources and placed
            // in grid_add.
            Microsoft.Advertising.Mobile.UI.AdControl adControl = new Microsoft.Advertising.Mobile.UI.AdControl(AppResource.ApplicationId, AppResource.middleAddId, true);
            adControl.Height = 80;
            adControl.Width = 480;
            adControl.Visibility = Visibility.Visible;
            grid_add.Children.Add(adControl);
            // Web is the result type until one of the hyp*_Click handlers changes it.
            SearchUnit = SearchResult.Web;
            this.browser.MouseMove += new MouseEventHandler(browser_MouseMove);
            this.browser.MouseLeftButtonDown += new MouseButtonEventHandler(browser_MouseLeftButtonDown);
            this.browser.MouseLeftButtonUp += new MouseButtonEventHandler(browser_MouseLeftButtonUp);
            browser.ScriptNotify += new EventHandler<Microsoft.Phone.Controls.NotifyEventArgs>(browser_ScriptNotify);
            // Scripts must be enabled for the page to raise ScriptNotify.
            browser.IsScriptEnabled = true;
        }
        /// <summary>
        /// Empty until the page sends a metadata message, so a click message that arrives first
        /// finds no entry and is ignored.
        /// </summary>
        List<GoogleImagesInfo> imagesList = new List<GoogleImagesInfo>();
        /// <summary>
        /// A "metadata" message replaces the parsed image list. A later "click" message gives an
        /// index into that list. An index outside the list is ignored.
        /// </summary>
        void browser_ScriptNotify(object sender, Microsoft.Phone.Controls.NotifyEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.Value))
            {
                if (e.Value.StartsWith("{\"msg\":\"metadata\""))
                {
                    imagesList = ControlLibrary.Helper.ParseHtml(e.Value);
                }
                else if (e.Value.StartsWith("{\"msg\":\"click\""))
                {
                    int imageCount = ControlLibrary.Helper.GetImageCount(e.Value);
                    if (imageCount >= 0 && imageCount < imagesList.Count)
                    {
                        // Each image field is escaped before it goes into the Photo query, so an &
                        // or ? inside an image address cannot split the query; Photo reads imgurl
                        // and thumbnail from it.
                        this.NavigationService.Navigate(new Uri("/Photo.xaml?imgurl=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).Url) + "&w=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).Width) + "&h=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).Height) + "&size=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).Size) + "&title=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).Title) + "&thumbnail=" + Uri.EscapeDataString(imagesList.ElementAt(imageCount).ThumbnailUrl), UriKind.RelativeOrAbsolute));
                    }
                }
            }
        }
        /// <summary>
        /// Result type Navigate requests; it persists across searches until a hyp*_Click handler
        /// changes it.
        /// </summary>
        public SearchResult SearchUnit { get; set; }
        void Search_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Compares the last move point with the press point: pressed at Y 300 and last moved to Y
        /// 340 gives +40, a downward swipe. That shows the links only on a Google results page or a
        /// blank source and minimizes the app bar. An upward swipe hides the links and restores the
        /// full bar, and no vertical change does nothing.
        /// </summary>
        private void browser_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this._newPoint.Y - this._point.Y > 0)
            {
                if (System.Convert.ToString(this.browser.Source).Contains("https://www.google.com/search?") || string.IsNullOrEmpty(Convert.ToString(this.browser.Source)))
                {
                    link.Visibility = Visibility.Visible;
                }
                else
                {
                    link.Visibility = Visibility.Collapsed;
                }
                this.ApplicationBar.Mode = ApplicationBarMode.Minimized;
            }
            else if (this._newPoint.Y - this._point.Y < 0)
            {
                link.Visibility = Visibility.Collapsed;
                this.ApplicationBar.Mode = ApplicationBarMode.Default;
            }
        }
        /// <summary>
        /// Press position and latest move position, in browser coordinates, used by
        /// browser_MouseLeftButtonUp to tell the swipe direction.
        /// </summary>
        Point _point = new Point();
        Point _newPoint = new Point();
        private void browser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._point = e.GetPosition(this.browser);
        }
        private void browser_MouseMove(object sender, MouseEventArgs e)
        {
            this._newPoint = e.GetPosition(this.browser);
        }

        /// <summary>
        /// Loads started by the back, forward or refresh buttons only reset navigationMode, since
        /// those buttons have already moved pageCount. A new load drops forward entries past the
        /// current page and then appends: with Urls [A, B, C] and pageCount 2, a new page D gives
        /// [A, B, D] and pageCount 3. The search box and links are shown only on Google result
        /// pages or an empty address.
        /// </summary>
        void browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            progress.Visibility = Visibility.Collapsed;
            if (navigationMode != NavigationMode.New)
            {
                navigationMode = NavigationMode.New;
            }
            else
            {
                if (e.NavigationMode == NavigationMode.New)
                {
                    // pageCount 0 means nothing has been recorded yet, and pageCount equal to
                    // Urls.Count means there are no forward entries, so nothing is removed in
                    // either case.
                    if (pageCount > 0 && pageCount < Urls.Count)
                    {
                        Urls.RemoveRange(pageCount, Urls.Count - pageCount);
                    }
                    pageCount++;
                    Urls.Add(e.Uri);
                }
            }
            if (e.Uri.ToString().Contains("https://www.google.com/search?") || string.IsNullOrWhiteSpace(System.Convert.ToString(e.Uri)))
            {
                HideAndShowControl(true);
            }
            else
            {
                HideAndShowControl(false);
            }
        }

        private void browser_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            progress.Visibility = Visibility.Collapsed;
            // Resetting the mode keeps a failed button-driven load from causing the next new page
            // to go unrecorded.
            navigationMode = NavigationMode.New;
        }

        /// <summary>
        /// The busy indicator shows until Navigated or NavigationFailed hides it. Google
        /// image-result links are cancelled, and their imgurl value is passed to Photo unescaped.
        /// Any other address whose extension is png or gif, or contains jpg (for example
        /// .../a.JPG), is cancelled and opened in Photo with the whole address escaped.
        /// </summary>
        private void browser_Navigating(object sender, NavigatingEventArgs e)
        {
            progress.Visibility = Visibility.Visible;
            if (System.Convert.ToString(e.Uri).Contains("://www.google.com/imgres?")) //Callback for image click literal
            {
                string url = ControlLibrary.Helper.GetQueryString("imgurl", e.Uri.Query);
                string reUrl = ControlLibrary.Helper.GetQueryString("imgrefurl", e.Uri.Query);
                var height = Convert.ToDouble(ControlLibrary.Helper.GetQueryString("h", e.Uri.Query));
                var width = Convert.ToDouble(ControlLibrary.Helper.GetQueryString("w", e.Uri.Query));
                e.Cancel = true;
                NavigationService.Navigate(new Uri("/Photo.xaml?imgurl=" + url, UriKind.Relative)); //for image opening
            }
            else
            {
                if (System.IO.Path.HasExtension(System.Convert.ToString(e.Uri)))
                {
                    // Any exception while reading the extension is swallowed, and the address then
                    // loads in the browser as usual.
                    try
                    {
                        string ext = System.IO.Path.GetExtension(System.Convert.ToString(e.Uri)).Replace(".", "");
                        if (ext.ToLower() == "png" || ext.ToLower().Contains("jpg") || ext.ToLower() == "gif")
                        {
                            e.Cancel = true;
                            NavigationService.Navigate(new Uri("/Photo.xaml?imgurl=" + Uri.EscapeDataString(System.Convert.ToString(e.Uri)), UriKind.Relative)); //for image opening
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// true shows the search box and the result-type links; false collapses both.
        /// </summary>
        private void HideAndShowControl(bool isShow)
        {
            if (isShow)
            {
                link.Visibility = Visibility.Visible;
                txtSearch.Visibility = Visibility.Visible;
            }
            else
            {
                txtSearch.Visibility = Visibility.Collapsed;
                link.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// OnNavigatedTo needs the "q" query value; a missing key throws. The search runs only
        /// while the page has no history, so coming back from Photo keeps the page being browsed.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            IDictionary<string, string> QueryDictionary = this.NavigationContext.QueryString;
            if (Urls.Count == 0)
            {
                txtSearch.Text = QueryDictionary["q"];
                Navigate(QueryDictionary["q"]);
            }
        }
        /// <summary>
        /// The query is escaped, and a null query becomes empty, so "c# tips" is sent as
        /// c%23%20tips. The three URLs differ only in their parameters: tbm=isch asks for images
        /// and tbm=vid for video.
        /// </summary>
        private void Navigate(string query)
        {
            query = Uri.EscapeDataString(query ?? string.Empty);
            if (SearchUnit == SearchResult.Web)
            {
                this.browser.Navigate(new Uri("https://www.google.com/search?pws=0&sa=N&source=mobilesearchapp-vs&action=devloc&hl=en&safe=image&q=" + query + "&rlz=1MIGYWN_enPK562&client=mobilesearchapp&channel=mf-wp-cht-all-0112-10&dc=grlz-GYWN"));
            }
            else if (SearchUnit == SearchResult.Images)
            {
                this.browser.Navigate(new Uri("https://www.google.com/search?pws=0&tbm=isch&bih=800&biw=480&action=devloc&hl=en&&v=2.0&q=" + query + "&rlz=1MIGYWN_enPK563&client=mobilesearchapp&channel=mf-wp-cht-all-0112-10&dc=grlz-GYWN"));
            }

            else if (SearchUnit == SearchResult.Video)
            {
                this.browser.Navigate(new Uri("https://www.google.com/search?pws=0&sa=N&source=mobilesearchapp-vs&tbm=vid&action=devloc&hl=en&safe=image&q=" + query + "&rlz=1MIGYWN_enPK562&client=mobilesearchapp&channel=mf-wp-cht-all-0112-10&dc=grlz-GYWN"));
            }
        }
        /// <summary>
        /// OK removes the newest back-stack entry and lets the back press go ahead; Cancel keeps
        /// this page.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you want to exit this App?", string.Empty, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                NavigationService.RemoveBackEntry();
            }
            else
            {
                e.Cancel = true;
            }
        }

        #region Application bar
        /// <summary>
        /// Opens the mail composer with a fixed feedback recipient and subject for the user to
        /// finish.
        /// </summary>
        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            emailComposeTask.To = "feedback@mail.example";
            emailComposeTask.Subject = "feedback of Google App WP7";
            emailComposeTask.Show();
        }
        /// <summary>
        /// Back is ignored on the first page. It moves pageCount by one and marks the mode so
        /// browser_Navigated does not record the page again.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            if (Urls.Count > 0 && pageCount > 1)
            {
                navigationMode = NavigationMode.Back;
                pageCount--;
                browser.Navigate(Urls[pageCount - 1]);
            }
        }

        /// <summary>
        /// Reloads the current address; the Refresh mode keeps browser_Navigated from adding it to
        /// Urls again.
        /// </summary>
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            navigationMode = NavigationMode.Refresh;
            browser.Navigate(browser.Source);
        }

        /// <summary>
        /// Forward works only when entries lie past the current page: with [A, B, C] and pageCount
        /// 2, it moves to 3 and loads C.
        /// </summary>
        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            if (Urls.Count > 0 && pageCount < Urls.Count)
            {
                navigationMode = NavigationMode.Forward;
                pageCount++;
                browser.Navigate(Urls[pageCount - 1]);
            }
        }

        private void ApplicationBarIconButton_Click_3(object sender, EventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        private void setting_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Setting.xaml", UriKind.Relative));
        }

        private void help_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Help.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Opens the Marketplace search for applications under a fixed publisher name.
        /// </summary>
        private void more_App_Click(object sender, EventArgs e)
        {
            MarketplaceSearchTask marketplaceSearchTask = new MarketplaceSearchTask();
            marketplaceSearchTask.SearchTerms = "Sample Publisher";
            marketplaceSearchTask.ContentType = MarketplaceContentType.Applications;
            marketplaceSearchTask.Show();
        }

        /// <summary>
        /// Opens the page currently shown in the control in the phone's own browser.
        /// </summary>
        private void App_browser_Click(object sender, EventArgs e)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = this.browser.Source;
            webBrowserTask.Show();
        }
        #endregion

        /// <summary>
        /// Switches to web results and searches the box's text right away; with an empty box, only
        /// the mode changes, and it applies to the next search.
        /// </summary>
        private void hypweb_Click(object sender, RoutedEventArgs e)
        {
            this.SearchUnit = SearchResult.Web;
            if (txtSearch.Text.Length > 0)
            {
                Navigate(txtSearch.Text);
            }
        }

        /// <summary>
        /// Same as hypweb_Click, for image results.
        /// </summary>
        private void hypImge_Click(object sender, RoutedEventArgs e)
        {
            this.SearchUnit = SearchResult.Images;
            if (txtSearch.Text.Length > 0)
            {
                Navigate(txtSearch.Text);
            }
        }

        /// <summary>
        /// Same as hypweb_Click, for video results.
        /// </summary>
        private void hypvideo_Click(object sender, RoutedEventArgs e)
        {
            this.SearchUnit = SearchResult.Video;
            if (txtSearch.Text.Length > 0)
            {
                Navigate(txtSearch.Text);
            }
        }
    }
}
