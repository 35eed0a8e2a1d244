/*
 * Checks PadManager with xUnit, each test building its own PadManager instead of using
 * GetInstance. Most tests read the current position through GetPrevPage, which is expected to
 * return the page just before the current one without moving. xUnit makes a new class instance per
 * test, so the constructor gives each test a fresh, uniquely named temp folder and Dispose deletes
 * it with all its contents. The EditPad test also reads three-pages.tif from the test binaries'
 * folder.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace FlipPad.Tests
{
    public class PadManagerTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps folders from separate test instances and runs apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "flippad-" + Guid.NewGuid());

        public PadManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void NewPadStartsOverWithOneTransparentPage()
        {
            var pad = new PadManager();
            pad.NewPad(4, 4);
            pad.AddPage();

            // NewPad is called after a second page exists, so the test shows it replaces the whole
            // list with one page rather than adding to it.
            var page = pad.NewPad(5, 3);

            Assert.Single(pad.GetPad());
            Assert.Same(page, pad.GetPad()[0]);
            Assert.Equal(new Size(5, 3), page.Size);
            for (int x = 0; x < 5; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    // Alpha 0 at every pixel means the new page starts fully transparent.
                    Assert.Equal(0, page.GetPixel(x, y).A);
                }
            }
        }

        [Fact]
        public void AddPageOnAMiddlePageLandsRightAfterItAndBecomesCurrent()
        {
            var pad = new PadManager();
            var first = pad.NewPad(4, 4);
            var last = pad.AddPage();
            // Stepping back to first makes the next AddPage happen on a middle page, not the last.
            pad.PrevPage();

            var added = pad.AddPage();

            Assert.Equal(new object[] { first, added, last }, pad.GetPad().ToArray());
            // GetPrevPage giving first shows the added page is now current.
            Assert.Same(first, pad.GetPrevPage());
        }

        [Fact]
        public void CopyPageCopiesTheCurrentPageRightAfterItAndBecomesCurrent()
        {
            var pad = new PadManager();
            var source = pad.NewPad(4, 4);
            var last = pad.AddPage();
            pad.PrevPage();
            // The pixel is set just before copying, so a red pixel in the copy proves the content
            // was copied and not just a blank page added.
            source.SetPixel(2, 1, Color.Red);

            var copy = pad.CopyPage();

            Assert.NotSame(source, copy);
            Assert.Equal(Color.Red.ToArgb(), copy.GetPixel(2, 1).ToArgb());
            Assert.Equal(new object[] { source, copy, last }, pad.GetPad().ToArray());
            Assert.Same(source, pad.GetPrevPage());
        }

        [Fact]
        public void InsertPageOnAMiddleOrTheLastPageTakesItsPlace()
        {
            var pad = new PadManager();
            var first = pad.NewPad(4, 4);
            var middle = pad.AddPage();
            var last = pad.AddPage();
            pad.PrevPage();

            // From the middle page, the new page is expected before it and becomes current, as
            // GetPrevPage returning first shows.
            var inserted = pad.InsertPage();

            Assert.Equal(new object[] { first, inserted, middle, last }, pad.GetPad().ToArray());
            Assert.Same(first, pad.GetPrevPage());

            pad.NextPage();
            pad.NextPage();
            // Two steps from inserted reach middle then last; inserting there puts beforeLast
            // ahead of last, and GetPrevPage returning middle shows beforeLast is current.
            var beforeLast = pad.InsertPage();

            Assert.Equal(new object[] { first, inserted, middle, beforeLast, last }, pad.GetPad().ToArray());
            Assert.Same(middle, pad.GetPrevPage());
        }

        [Fact]
        public void PrevPageAndNextPageStepAndStopAtTheEnds()
        {
            var pad = new PadManager();
            var first = pad.NewPad(4, 4);
            var second = pad.AddPage();

            // The current page is already the last, so NextPage stays on second; likewise the
            // second PrevPage stays on first.
            Assert.Same(second, pad.NextPage());
            Assert.Same(first, pad.PrevPage());
            Assert.Same(first, pad.PrevPage());
            Assert.Same(second, pad.NextPage());
        }

        [Fact]
        public void PlaybackFromTheFirstPageWrapsRound()
        {
            var pad = new PadManager();
            var first = pad.NewPad(4, 4);
            var second = pad.AddPage();
            var third = pad.AddPage();
            // Moving off the first page gives GotoFirstPage a real move to make.
            pad.PrevPage();

            pad.GotoFirstPage();

            Assert.Same(first, pad.GetNextPage());
            Assert.Same(second, pad.GetNextPage());
            Assert.Same(third, pad.GetNextPage());
            // After the third page playback wraps back to first.
            Assert.Same(first, pad.GetNextPage());
        }

        [Fact]
        public void GetPrevPageGivesThePageBeforeWithoutMovingAndNullOnTheFirst()
        {
            var pad = new PadManager();
            var first = pad.NewPad(4, 4);
            Assert.Null(pad.GetPrevPage());

            var second = pad.AddPage();

            Assert.Same(first, pad.GetPrevPage());
            // Calling it twice with the same result shows GetPrevPage does not step back; had it
            // moved, the second call would give null.
            Assert.Same(first, pad.GetPrevPage());
            Assert.Same(second, pad.NextPage());
        }

        [Fact]
        public void SaveCurrentPadWritesATiffAndKeepsTheOldFileAsBak()
        {
            var path = Path.Combine(_dir, "pad.tif");
            var pad = new PadManager();
            var page = pad.NewPad(5, 3);
            page.SetPixel(1, 1, Color.Red);
            pad.SaveCurrentPad(path);
            var earlier = File.ReadAllBytes(path);

            page.SetPixel(1, 1, Color.Blue);
            pad.SaveCurrentPad(path);

            // The first save's bytes (red pixel) must reappear in the .bak file, while the new
            // file holds the blue pixel.
            Assert.Equal(earlier, File.ReadAllBytes(path + ".bak"));
            var saved = (Bitmap)PadManager.LoadImage(path);
            Assert.Equal(new Size(5, 3), saved.Size);
            Assert.Equal(Color.Blue.ToArgb(), saved.GetPixel(1, 1).ToArgb());

            // Saving into a folder that does not exist must fail; ThrowsAny accepts any exception
            // type.
            Assert.ThrowsAny<Exception>(() => pad.SaveCurrentPad(Path.Combine(_dir, "no-folder", "pad.tif")));
        }

        [Fact]
        public void EditPadReadsEachFrameIntoItsOwnPage()
        {
            var pad = new PadManager();

            // Each of the three frames is expected as its own 8 by 5 page, coloured red, lime and
            // blue at the top-left pixel, with the first page returned and current.
            var page = pad.EditPad(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "three-pages.tif"), 8, 5);

            var pages = pad.GetPad();
            var colours = new[] { Color.Red, Color.Lime, Color.Blue };
            Assert.Equal(3, pages.Count);
            for (int i = 0; i < 3; i++)
            {
                var bm = (Bitmap)pages[i];
                Assert.Equal(new Size(8, 5), bm.Size);
                Assert.Equal(colours[i].ToArgb(), bm.GetPixel(0, 0).ToArgb());
            }
            Assert.Same(pages[0], page);
            Assert.Null(pad.GetPrevPage());

            // A missing file yields one blank page of the requested 4 by 3 size, replacing the
            // three loaded pages.
            var blank = pad.EditPad(Path.Combine(_dir, "missing.tif"), 4, 3);

            Assert.Single(pad.GetPad());
            Assert.Same(blank, pad.GetPad()[0]);
            Assert.Equal(new Size(4, 3), blank.Size);
        }

        [Fact]
        public void LoadImageReturnsNullForAMissingFileOrOneThatIsNoImage()
        {
            var text = Path.Combine(_dir, "note.txt");
            File.WriteAllText(text, "not an image");

            Assert.Null(PadManager.LoadImage(Path.Combine(_dir, "missing.tif")));
            // Both a missing file and a file that is no image must give null rather than throw.
            Assert.Null(PadManager.LoadImage(text));
        }
    }
}
