/*
 * Tests Helper's static parsing and settings methods and RequestHelper's download path directly,
 * with no page or dispatcher involved. Only the download test needs the local Server.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using ControlLibrary;
using Xunit;

namespace GoogleApp.Tests
{
    public class LibraryTests
    {
        // The country table is filled by the first Helper, and only once.
        static LibraryTests()
        {
            // The instance is thrown away; only its effect on Helper's static state is wanted.
            new Helper();
        }

        [Fact]
        public void GetQueryStringFindsTheExactKeyOrGivesEmpty()
        {
            Assert.Equal("cat", Helper.GetQueryString("q", "?q=cat&n=2"));
            Assert.Equal("2", Helper.GetQueryString("n", "?q=cat&n=2"));
            // Key matching is case-sensitive: 'Q' does not match 'q', and the result is an empty
            // string, not null.
            Assert.Equal(string.Empty, Helper.GetQueryString("Q", "?q=cat&n=2"));
        }

        [Fact]
        public void GetImageCountReadsTheClickIndexElseZero()
        {
            Assert.Equal(1, Helper.GetImageCount("{\"msg\":\"click\",\"value\":1}"));
            // A value that is not a number, a missing value and a null input all give 0.
            Assert.Equal(0, Helper.GetImageCount("{\"msg\":\"click\",\"value\":\"x\"}"));
            Assert.Equal(0, Helper.GetImageCount("{\"msg\":\"click\"}"));
            Assert.Equal(0, Helper.GetImageCount(null));
        }

        [Fact]
        public void ParseHtmlKeepsTheResultsThatHaveEveryField()
        {
            // Single quotes become backslash-escaped quotes, the form the records take inside the
            // metadata. This record has only ct, u and h, so ParseHtml must drop it, leaving a at
            // index 0 and b at index 1.
            string incomplete = "{'ct':'r','u':'http://x/c.jpg','h':'1'}},".Replace("'", "\\\"");
            var list = Helper.ParseHtml(SearchTests.Metadata(
                SearchTests.Record("http://x/a.jpg", "http://x/ta.jpg", "a.jpg"), incomplete, SearchTests.Record("http://x/b.jpg", "http://x/tb.jpg", "b.jpg")));

            Assert.Equal(2, list.Count);
            Assert.Equal("http://x/a.jpg", list[0].Url);
            Assert.Equal("300", list[0].Height);
            Assert.Equal("400", list[0].Width);
            Assert.Equal("12KB", list[0].Size);
            Assert.Equal("http://x/ta.jpg", list[0].ThumbnailUrl);
            Assert.Equal("a.jpg", list[0].Title);
            Assert.Equal("http://x/b.jpg", list[1].Url);
            // A null page gives an empty list rather than null or an exception.
            Assert.Empty(Helper.ParseHtml(null));
        }

        [Fact]
        public void GetCountryNamesEachKeyIgnoringCase()
        {
            Assert.Equal("United States", Helper.GetCountry("US"));
            Assert.Equal("Educational", Helper.GetCountry("edu"));
            Assert.Equal("Non-Profit Making Organisations", Helper.GetCountry("org"));
            // An unknown key comes back lower-cased: 'XX' gives 'xx'.
            Assert.Equal("xx", Helper.GetCountry("XX"));
        }

        [Fact]
        public void GetSaveSearchFollowsTheSetting()
        {
            Helper.SaveSearch = false;
            Assert.Equal("off", Helper.GetSaveSearch());
            Helper.SaveSearch = true;
            Assert.Equal("on", Helper.GetSaveSearch());
        }

        [Fact]
        public void MakeRequestHandsOnTheResponseOrTheError()
        {
            using (var server = new Server())
            {
                // Root ends in '/', so Root + "a" requests the path "/a" stored here.
                server.Files["/a"] = new byte[] { 1, 2, 3 };

                var ok = Request(server.Root + "a");
                // "/b" is not in Files, so the server answers 404. RequestHelper hands that on as
                // a WebException in Error with a null Result.
                var missing = Request(server.Root + "b");

                Assert.Null(ok.Error);
                var bytes = new MemoryStream();
                ok.Result.CopyTo(bytes);
                Assert.Equal(new byte[] { 1, 2, 3 }, bytes.ToArray());
                Assert.IsType<WebException>(missing.Error);
                Assert.Null(missing.Result);
            }
        }

        /// <summary>
        /// Blocks the test thread for up to 20 seconds until OnRequestComplete fires; the result is
        /// read only after done is set.
        /// </summary>
        static RequestEventArg Request(string url)
        {
            RequestEventArg result = null;
            var done = new ManualResetEventSlim();
            var request = new RequestHelper();
            request.OnRequestComplete += (sender, e) =>
            {
                result = e;
                done.Set();
            };
            request.MakeRequest(url, null);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return result;
        }
    }
}
