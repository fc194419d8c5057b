/*
 * Tests the search page, opened for the query a b&c, which shows results in a WebBrowser named
 * browser. The tests drive the phone through PhoneTest helpers: taps on named tabs and commands,
 * links followed in the browser, swipes, and JSON messages from the results page script. Record
 * and Metadata build those messages and are public so PhotoTests can reuse them. Each test asserts
 * the browser Source, control visibility, the application bar mode, the query of the Photo page
 * that image results open, or launcher lines written to Output.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;
using Xunit;

namespace GoogleApp.Tests
{
    public class SearchTests : PhoneTest
    {
        /// <summary>
        /// Web search address ending at q=, so tests append the escaped query after it; the tests
        /// expect a &amp; right after the query, so more parameters follow.
        /// </summary>
        const string Web = "https://www.google.com/search?pws=0&sa=N&source=mobilesearchapp-vs&action=devloc&hl=en&safe=image&q=";

        public SearchTests()
        {
            // The query holds a space and an ampersand so the tests can check that they are
            // escaped, as %20 and %26.
            Search("a b&c");
        }

        static Uri Source
        {
            get { return Named<WebBrowser>("browser").Source; }
        }

        // One image result as the results page's script sends it, its quotes escaped.
        public static string Record(string url, string thumbnail, string title)
        {
            // Single quotes keep the literal readable and are then all replaced by a backslash and
            // double quote, because the record sits inside the string value Metadata builds; for
            // example 'ct':'r' becomes \"ct\":\"r\". Height 300, width 400 and size 12KB are
            // fixed, which the click test reads back as h, w and size.
            return ("{'ct':'r','u':'" + url + "','h':'300','w':'400','sk':'12KB','url':'" + thumbnail + "','t':'" + title + "','x':''}},").Replace("'", "\\\"");
        }

        public static string Metadata(params string[] records)
        {
            // Concatenates the records as given between [ and ] into the value of a metadata
            // message, and later click messages pick a record by its index in that list.
            return "{\"msg\":\"metadata\",\"value\":\"[" + string.Concat(records) + "]\"}";
        }

        [Fact]
        public void OpenedWithQSearchesTheWebWithQEscaped()
        {
            Assert.Equal("a b&c", Named<TextBox>("txtSearch").Text);
            Assert.StartsWith(Web + "a%20b%26c&", Source.AbsoluteUri);
        }

        [Fact]
        public void TabsSearchTheBoxAgainAsTheirKind()
        {
            // Each tab runs a new search for the box text with its tbm kind added, and the web tab
            // goes back to the plain web address.
            Do(() => Phone.Tap("hypImge"));
            Assert.Contains("&tbm=isch&", Source.AbsoluteUri);
            Assert.Contains("&q=a%20b%26c&", Source.AbsoluteUri);
            Do(() => Phone.Tap("hypvideo"));
            Assert.Contains("&tbm=vid&", Source.AbsoluteUri);
            Do(() => Phone.Tap("hypweb"));
            Assert.StartsWith(Web + "a%20b%26c&", Source.AbsoluteUri);

            // With the box emptied, the image tab still yields an address beginning with the web
            // search prefix.
            Do(() => Phone.Type("txtSearch", string.Empty));
            Do(() => Phone.Tap("hypImge"));
            Assert.StartsWith(Web, Source.AbsoluteUri);
        }

        [Fact]
        public void BackForwardAndRefreshStepThroughTheHistory()
        {
            var a = Source;
            Do(() => Phone.Link("https://example.org/b"));
            Do(() => Phone.Link("https://example.org/c"));

            // Back steps from c to b and then to the first results page, and forward returns to b.
            Do(() => Phone.Tap("back"));
            Assert.Equal("https://example.org/b", Source.AbsoluteUri);
            Do(() => Phone.Tap("back"));
            Assert.Equal(a, Source);
            Do(() => Phone.Tap("forward"));
            Assert.Equal("https://example.org/b", Source.AbsoluteUri);

            // Following a new link after going back drops the forward entry c, so forward stays on
            // d and back returns to b; refresh reloads d without changing the history.
            Do(() => Phone.Link("https://example.org/d"));
            Do(() => Phone.Tap("refresh"));
            Assert.Equal("https://example.org/d", Source.AbsoluteUri);
            Do(() => Phone.Tap("forward"));
            Assert.Equal("https://example.org/d", Source.AbsoluteUri);
            Do(() => Phone.Tap("back"));
            Assert.Equal("https://example.org/b", Source.AbsoluteUri);
        }

        [Fact]
        public void ImageLinksOpenPhotoInsteadOfTheBrowser()
        {
            using (var server = new Server())
            {
                var results = Source;
                // An imgres link opens Photo with its imgurl parameter, while a link straight to a
                // .jpg opens Photo with the link itself.
                Do(() => Phone.Link("http://www.google.com/imgres?imgurl=" + server.Root + "a.gif&imgrefurl=x&h=10&w=20"));
                Assert.Equal(server.Root + "a.gif", Assert.IsType<Photo>(Phone.Page).NavigationContext.QueryString["imgurl"]);

                Do(Phone.Back);
                Do(() => Phone.Link(server.Root + "b.jpg"));
                Assert.Equal(server.Root + "b.jpg", Assert.IsType<Photo>(Phone.Page).NavigationContext.QueryString["imgurl"]);
                Do(Phone.Back);
                // After both returns the browser is back on the first results page, and Output
                // holds no browser navigation to the local server.
                Assert.Equal(results, Source);
                Assert.DoesNotContain("browser: " + server.Root, Output.ToString());
            }
        }

        [Fact]
        public void ScriptClickOpensPhotoWithThatResult()
        {
            using (var server = new Server())
            {
                // A click before any metadata has arrived leaves the search page open and must not
                // raise an unhandled exception.
                Do(() => Phone.Notify("{\"msg\":\"click\",\"value\":0}"));
                Assert.IsType<Search>(Phone.Page);
                Assert.DoesNotContain("unhandled exception", Output.ToString());

                string url = server.Root + "img?id=1&s=2";
                // The second record's address carries its own & and its title an &, so the asserts
                // show both reach the photo query intact.
                Do(() => Phone.Notify(Metadata(Record(server.Root + "a.gif", server.Root + "ta.gif", "a"), Record(url, server.Root + "t.gif", "b & c"))));
                Do(() => Phone.Notify("{\"msg\":\"click\",\"value\":1}"));

                var query = Assert.IsType<Photo>(Phone.Page).NavigationContext.QueryString;
                Assert.Equal(url, query["imgurl"]);
                Assert.Equal("400", query["w"]);
                Assert.Equal("300", query["h"]);
                Assert.Equal("12KB", query["size"]);
                Assert.Equal("b & c", query["title"]);
                Assert.Equal(server.Root + "t.gif", query["thumbnail"]);
            }
        }

        [Fact]
        public void SwipesShowTheTabsOnResultsOnlyAndProgressFollowsLoading()
        {
            // A swipe of 100 shows the tab panel and minimizes the application bar; -100 hides the
            // panel and restores the default mode.
            Do(() => Phone.Swipe(100));
            Assert.Equal(Visibility.Visible, Named<StackPanel>("link").Visibility);
            Assert.Equal(ApplicationBarMode.Minimized, Phone.Page.ApplicationBar.Mode);
            Do(() => Phone.Swipe(-100));
            Assert.Equal(Visibility.Collapsed, Named<StackPanel>("link").Visibility);
            Assert.Equal(ApplicationBarMode.Default, Phone.Page.ApplicationBar.Mode);

            // Link is called outside Do and RunUntilIdle follows explicitly, so the progress grid
            // is checked while loading is still pending.
            Phone.Link("https://example.org/page");
            Assert.Equal(Visibility.Visible, Named<Grid>("progress").Visibility);
            Phone.RunUntilIdle();
            Assert.Equal(Visibility.Collapsed, Named<Grid>("progress").Visibility);
            // Off the results page the search box is hidden, and a swipe no longer shows the tabs.
            Assert.Equal(Visibility.Collapsed, Named<TextBox>("txtSearch").Visibility);
            Do(() => Phone.Swipe(100));
            Assert.Equal(Visibility.Collapsed, Named<StackPanel>("link").Visibility);

            Phone.Link("https://example.org/other");
            // A failed load hides the progress grid as well.
            Phone.Fail();
            Assert.Equal(Visibility.Collapsed, Named<Grid>("progress").Visibility);
        }

        [Fact]
        public void OpenInBrowserShowsTheCurrentAddress()
        {
            Do(() => Phone.Tap("open in browser"));
            // Source is concatenated as a string here, so the launcher line must carry the current
            // address in that form.
            Assert.Contains("launcher: WebBrowserTask Uri=" + Source, Output.ToString());
        }
    }
}
