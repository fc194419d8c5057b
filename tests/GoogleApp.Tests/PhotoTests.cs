/*
 * Tests the photo page that a clicked image result opens, against a local Server serving two GIFs
 * and one file of plain text. xUnit builds a new instance for each test, so each test gets its own
 * server and starts from a search for cats. Open then sends one result record through the page
 * script messages and clicks it. The tests check which files are requested, what the Image named
 * content shows, what share and save write to Output, and how pinch, drag and turning move the
 * CompositeTransform.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;
using Xunit;

namespace GoogleApp.Tests
{
    public class PhotoTests : PhoneTest
    {
        /// <summary>
        /// Disposed in Dispose before the base class, so the server is torn down with the test that
        /// used it.
        /// </summary>
        readonly Server server = new Server();

        public PhotoTests()
        {
            server.Files["/thumb.gif"] = Server.Gif(20);
            server.Files["/full.gif"] = Server.Gif(40);
            // Text bytes under a .gif name serve as a full image that cannot be decoded.
            server.Files["/text.gif"] = Encoding.ASCII.GetBytes("no image");
            Search("cats");
        }

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        // Opens Photo as an image result of the results page does.
        void Open(string image, string thumbnail)
        {
            // The image path doubles as the title, which is why the first test expects the title
            // full.gif.
            string record = SearchTests.Record(server.Root + image, server.Root + thumbnail, image);
            Do(() => Phone.Notify(SearchTests.Metadata(record)));
            // Index 0 picks the one record just sent in the metadata message.
            Do(() => Phone.Notify("{\"msg\":\"click\",\"value\":0}"));
            Assert.IsType<Photo>(Phone.Page);
        }

        static BitmapImage Shown
        {
            // The cast throws InvalidCastException if the source is not a BitmapImage.
            get { return (BitmapImage)Named<Image>("content").Source; }
        }

        [Fact]
        public void ViewShowsTheThumbnailThenTheFullImage()
        {
            Open("full.gif", "thumb.gif");

            // Only .gif requests are compared, and their order shows the thumbnail is fetched
            // before the full image.
            Assert.Equal(new[] { "/thumb.gif", "/full.gif" }, server.Requests.Where(r => r.EndsWith(".gif")));
            // 40 matches the size passed to Server.Gif for full.gif, so the shown details describe
            // the full image rather than the thumbnail.
            Assert.Contains("(40 bytes)", Phone.Show());
            Assert.False(SystemTray.ProgressIndicator.IsVisible);
            Assert.Equal("full.gif", Named<TextBlock>("title").Text);
        }

        [Fact]
        public void FailedThumbnailShowsNoPreview()
        {
            Open("full.gif", "missing.gif");

            // A thumbnail that fails to load is replaced by the packaged no preview image, and the
            // full image is then not requested at all.
            Assert.Equal("Images/no_preview.gif", Shown.UriSource.OriginalString);
            Assert.Contains("(43 bytes)", Phone.Show());
            Assert.False(SystemTray.ProgressIndicator.IsVisible);
            Assert.DoesNotContain("/full.gif", server.Requests);
        }

        [Fact]
        public void FullImageThatIsNoImageKeepsTheThumbnailForSaveAndShare()
        {
            Open("text.gif", "thumb.gif");
            Do(() => Phone.Tap("share"));

            // When the full image cannot be decoded, the thumbnail stays shown and its address
            // becomes the Tag that share uses, with its name as the title.
            Assert.Equal(server.Root + "thumb.gif", Shown.UriSource.AbsoluteUri);
            Assert.Equal(server.Root + "thumb.gif", Named<Image>("content").Tag);
            Assert.Contains("launcher: ShareLinkTask LinkUri=" + server.Root + "thumb.gif; Title=thumb.gif;", Output.ToString());
        }

        [Fact]
        public void ShareSendsTheImageAddressAndItsName()
        {
            Open("full.gif", "thumb.gif");
            Do(() => Phone.Tap("share"));

            Assert.Contains("launcher: ShareLinkTask LinkUri=" + server.Root + "full.gif; Title=full.gif; Message=Share From Google Search Windows Phone App", Output.ToString());
        }

        [Fact]
        public void SaveImageWritesTheShownImageToPictures()
        {
            Open("full.gif", "thumb.gif");
            Do(() => Phone.Tap("save image"));

            string line = Output.ToString().Split('\n').Single(l => l.StartsWith("picture saved: "));
            Assert.Equal(Server.Gif(40), File.ReadAllBytes(line.Substring("picture saved: ".Length).Trim()));
            Assert.Contains("message box: Image Saved -> OK", Output.ToString());

            // With the full image gone from the server a second save fails: the single Image Saved
            // line shows no new success message, and the progress indicator is hidden again.
            server.Files.Remove("/full.gif");
            Do(() => Phone.Tap("save image"));
            Assert.False(SystemTray.ProgressIndicator.IsVisible);
            Assert.Single(Output.ToString().Split('\n'), l => l.StartsWith("message box: Image Saved"));
        }

        [Fact]
        public void PinchAndDragStayWithinBoundsAndTurningResets()
        {
            Open("full.gif", "thumb.gif");
            var transform = Named<CompositeTransform>("transform");

            // A second pinch leaves ScaleX at 2, so zoom stops at twice the size.
            Do(() => Phone.Pinch(2));
            Assert.Equal(2, transform.ScaleX);
            Do(() => Phone.Pinch(2));
            Assert.Equal(2, transform.ScaleX);
            // Dragging is clamped: a drag right stops CenterX at 0, and a large drag left and up
            // stops the center at 480 and 800, bounds that swap to 800 by 480 in landscape as the
            // later asserts show.
            Do(() => Phone.Drag(300, 0));
            Assert.Equal(0, transform.CenterX);
            Do(() => Phone.Drag(-1000, -2000));
            Assert.Equal(480, transform.CenterX);
            Assert.Equal(800, transform.CenterY);

            // Turning resets the scale to 1 and resizes the image, and the following drag is
            // clamped against the new width, 600 lying within 800.
            Do(() => Phone.Turn(PageOrientation.LandscapeLeft));
            Assert.Equal(1, transform.ScaleX);
            Assert.Equal(800, Named<Image>("content").Width);
            Assert.Equal(480, Named<Image>("content").Height);
            Do(() => Phone.Drag(-360, 0));
            Assert.Equal(600, transform.CenterX);
        }
    }
}
