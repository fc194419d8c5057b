/*
 * Code-behind for the start page. Once the page has loaded it adds an ad banner, and it sends the
 * typed text to Search.xaml as the escaped q parameter. Buttons and menu items open settings,
 * help, store pages, a review page and a feedback e-mail. The back key asks first and cancels the
 * navigation when the user declines.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using GoogleApp_7._1_.Resources;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Microsoft.Advertising.Mobile.UI;
namespace GoogleApp
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The ad is built in code and placed in Stack_Add. At 480 by 80 it spans the full
            // portrait width. Loaded comes again each time the page is shown, so it is added once.
            this.Loaded -= MainPage_Loaded;
            // The third argument turns on automatic ad refresh; both IDs come from AppResource.
            AdControl adControl = new AdControl(AppResource.ApplicationId, AppResource.middleAddId, true);
            adControl.Height = 80;
            adControl.Width = 480;
            adControl.Visibility = Visibility.Visible;
            Stack_Add.Children.Add(adControl);
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // EscapeDataString keeps spaces, & and = inside the single q parameter; for example
            // "cats & dogs" is sent as q=cats%20%26%20dogs.
            NavigationService.Navigate(new System.Uri("/Search.xaml?q=" + Uri.EscapeDataString(txtSearch.Text), UriKind.Relative));
        }

        /// <summary>
        /// On OK the newest back-stack entry, if any, is removed and the press is left uncancelled,
        /// so the default back navigation goes ahead; on Cancel the press is cancelled and the page
        /// stays.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var result = MessageBox.Show("Do you want to exit this App?", "", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.RemoveBackEntry();
                }
                return;
            }
            e.Cancel = true;
        }

        private void ico_mic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_market_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceDetailTask _marketPlaceDetailsTask = new MarketplaceDetailTask();
            _marketPlaceDetailsTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
            _marketPlaceDetailsTask.Show();
        }

        /// <summary>
        /// Tapping the image opens the same store details page as btn_market_Click.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MarketplaceDetailTask _marketPlaceDetailsTask = new MarketplaceDetailTask();
            _marketPlaceDetailsTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
            _marketPlaceDetailsTask.Show();
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the same search as the button; passing null is fine because
            // btnSearch_Click uses neither argument.
            if (e.Key == Key.Enter)
                btnSearch_Click(null, null);
        }

        private void ApplicationBarIconButton_Click_3(object sender, EventArgs e)
        {
            // Opens the store's review page for this app; the task needs no identifier.
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();

            marketplaceReviewTask.Show();
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            // Only recipient and subject are preset; Show opens the composer, where the user
            // writes and sends the message.
            EmailComposeTask _email = new EmailComposeTask();
            _email.To = "feedback@mail.example";
            _email.Subject = "feedback of Google App WP8";
            _email.Show();
        }

        

        private void setting_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/Setting.xaml", UriKind.Relative));
        }

        private void help_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new System.Uri("/Help.xaml", UriKind.Relative));
        }

        private void more_App_Click(object sender, EventArgs e)
        {
            MarketplaceSearchTask msTask = new MarketplaceSearchTask();

            // Lists store applications matching these fixed search terms.
            msTask.SearchTerms = "Solronia Zaltemex";
            msTask.ContentType = MarketplaceContentType.Applications;

            msTask.Show();
        }
    }
}
