using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ControlLibrary;
using Microsoft.Advertising.Mobile.UI;
using WindowsPhone;
using Xunit;

namespace GoogleApp.Tests
{
    public class AppTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsMainPageWithTheAd()
        {
            Assert.IsType<MainPage>(Phone.Page);
            Assert.Same(App.RootFrame, App.RootVisual);
            // Single() also asserts that the ad stack holds exactly one child.
            var ad = Assert.IsType<AdControl>(Named<StackPanel>("Stack_Add").Children.Single());
            Assert.Equal("test_client", ad.ApplicationId);
            Assert.Equal("Image480_80", ad.AdUnitId);
            Assert.Equal(480, ad.Width);
            Assert.Equal(80, ad.Height);

            // Opening settings and coming back shows MainPage again; the later Single() shows that
            // returning does not add a second ad to the stack.
            Do(() => Phone.Tap("settings"));
            Do(Phone.Back);
            Assert.Single(Named<StackPanel>("Stack_Add").Children);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SearchButtonOrEnterOpensSearchWithTheWholeText(bool enter)
        {
            // The text contains an ampersand and spaces, so checking q against the whole text
            // shows it was not cut at the '&' on the way into Search's query string.
            Do(() => Phone.Type("txtSearch", "tom & jerry"));
            Do(() =>
            {
                if (enter)
                {
                    Phone.Key("txtSearch", "Enter");
                }
                else
                {
                    Phone.Tap("btnSearch");
                }
            });

            var search = Assert.IsType<Search>(Phone.Page);
            Assert.Equal("tom & jerry", search.NavigationContext.QueryString["q"]);
            // Named looks on the current page, so this reads the Search page's own search box.
            Assert.Equal("tom & jerry", Named<TextBox>("txtSearch").Text);
        }

        [Fact]
        public void BackAsksBeforeLeaving()
        {
            // MessageBox.Show logs each box as 'message box: text -> result'. This Cancel is used
            // up by the first exit prompt, which then resets the answer to OK, so the prompt on
            // the next Back gives OK.
            Phone.Answer(MessageBoxResult.Cancel);
            Do(Phone.Back);
            Assert.IsType<MainPage>(Phone.Page);
            Assert.Contains("message box: Do you want to exit this App? -> Cancel", Output.ToString());

            // The exit prompt also appears on Back from the Search page, and with OK the app
            // closes.
            Search("cats");
            Do(Phone.Back);
            Assert.True(Phone.Closed);
            Assert.Contains("message box: Do you want to exit this App? -> OK", Output.ToString());
        }

        [Fact]
        public void BackOnTheStartPageLeavesTheApp()
        {
            // With no answer set, the prompt gets the default OK. RaiseUnhandledException prints
            // its line for every exception it gets, handled or not, so the output check shows that
            // closing raised none.
            Do(Phone.Back);
            Assert.True(Phone.Closed);
            Assert.DoesNotContain("unhandled exception", Output.ToString());
        }

        [Fact]
        public void MenusOpenSettingAndHelpFromBothPages()
        {
            Do(() => Phone.Tap("settings"));
            Assert.IsType<Setting>(Phone.Page);
            Do(Phone.Back);
            Do(() => Phone.Tap("help"));
            Assert.IsType<Help>(Phone.Page);
            Do(Phone.Back);

            Search("cats");
            Do(() => Phone.Tap("settings"));
            Assert.IsType<Setting>(Phone.Page);
            Do(Phone.Back);
            Assert.IsType<Search>(Phone.Page);
            Do(() => Phone.Tap("help"));
            Assert.IsType<Help>(Phone.Page);
        }

        [Fact]
        public void SettingShowsAndChangesTheHelperValues()
        {
            // The static values are set before the page opens, so the checkboxes' first states
            // must come from them; each tap then flips one value back the other way.
            Helper.EnableVoiceCommand = false;
            Helper.SaveSearch = true;
            Do(() => Phone.Tap("settings"));
            Assert.False(Named<CheckBox>("chkVoiceCommand").IsChecked);
            Assert.True(Named<CheckBox>("chkSaveSearch").IsChecked);

            Do(() => Phone.Tap("chkVoiceCommand"));
            Do(() => Phone.Tap("chkSaveSearch"));

            Assert.True(Helper.EnableVoiceCommand);
            Assert.False(Helper.SaveSearch);
        }

        [Fact]
        public void StoreAndMailItemsShowTheirLaunchers()
        {
            Do(() => Phone.Tap("rate"));
            Do(() => Phone.Tap("more apps"));
            Do(() => Phone.Tap("feedback"));
            Search("cats");
            Do(() => Phone.Tap("review"));
            Do(() => Phone.Tap("more apps"));
            Do(() => Phone.Tap("feedback"));

            string output = Output.ToString();
            // 'rate' on MainPage and 'review' on Search both open the review task, so that line
            // appears twice. Trim strips a trailing '\r' left by splitting on '\n'.
            Assert.Equal(2, output.Split('\n').Count(l => l.Trim() == "launcher: MarketplaceReviewTask"));
            // The store search terms and the mail subject differ between the two pages' menus.
            Assert.Contains("launcher: MarketplaceSearchTask SearchTerms=Solronia Zaltemex; ContentType=Applications", output);
            Assert.Contains("launcher: EmailComposeTask To=feedback@mail.example; Subject=feedback of Google App WP8", output);
            Assert.Contains("launcher: MarketplaceSearchTask SearchTerms=Sample Publisher; ContentType=Applications", output);
            Assert.Contains("launcher: EmailComposeTask To=feedback@mail.example; Subject=feedback of Google App WP7", output);
        }
    }
}
