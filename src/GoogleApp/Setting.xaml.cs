/*
 * A settings page that ties two check boxes to Helper's EnableVoiceCommand and SaveSearch values
 * by hand, with no binding. The boxes are filled from Helper each time the page is navigated to.
 * Each click writes the box's new state straight back.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ControlLibrary;

namespace GoogleApp
{
    public partial class Setting : PhoneApplicationPage
    {
        public Setting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each check box shows the setting as it is when the page is shown.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            chkVoiceCommand.IsChecked = Helper.EnableVoiceCommand;
            chkSaveSearch.IsChecked = Helper.SaveSearch;
        }

        private void chkVoiceCommand_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true stores false for both false and
            // null.
            Helper.EnableVoiceCommand = chkVoiceCommand.IsChecked == true;
        }

        private void chkSaveSearch_Click(object sender, RoutedEventArgs e)
        {
            Helper.SaveSearch = chkSaveSearch.IsChecked == true;
        }
    }
}
