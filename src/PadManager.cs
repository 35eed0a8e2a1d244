/*
 * Keeps an ordered list of same-sized bitmap pages with a cursor index, and saves or loads the
 * whole list as a multi-page TIFF. NewPad or EditPad must run first, since they create the list
 * and set the size every later page uses. AddPage and CopyPage put the new page after the cursor
 * and move onto it, while InsertPage puts it at the cursor and leaves the index alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FlipPad
{
    public class PadManager
    {
        private static PadManager _instance;
        private ArrayList _pages;
        private int _currentPage;
        private int _w;
        private int _h;

        /// <summary>
        /// Creates the shared instance on the first call and returns that same one afterwards.
        /// </summary>
        public static PadManager GetInstance()
        {
            if (_instance == null) _instance = new PadManager();
            return _instance;
        }

        public PadManager()
        {
        }

        /// <summary>
        /// Copies page references, not pixels, into a typed list in page order.
        /// </summary>
        public void SaveCurrentPad(string path)
        {
            var frames = new List<Bitmap>();

            foreach (Bitmap b in _pages)
            {
                frames.Add(b);
            }

            SaveToTiff(frames, path);
        }

        private void SaveToTiff(List<Bitmap> frames, string path)
        {
            try
            {
                // Renames any existing file to path.bak first; any failure here, such as no
                // existing file, is ignored.
                File.Move(path, path + ".bak");
            }
            catch (Exception)
            {
                // do nothing
            }

            try {
                ImageCodecInfo info = null;
                Bitmap first = frames[0];

                // Keeps the last encoder reporting image/tiff.
                foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
                {
                    if (ici.MimeType == "image/tiff") info = ici;
                }

                EncoderParameters encoderParameters = new EncoderParameters(1);

                encoderParameters.Param[0] = new EncoderParameter(
                    System.Drawing.Imaging.Encoder.SaveFlag,
                    (long)EncoderValue.MultiFrame);
                // The first Save writes page 1 into a multi-frame file, and this same Bitmap then
                // serves as the writer for later pages.
                first.Save(path, info, encoderParameters);

                encoderParameters.Param[0] = new EncoderParameter(
                    System.Drawing.Imaging.Encoder.SaveFlag,
                    (long)EncoderValue.FrameDimensionPage);

                // Starts at 1 because Save already wrote page 1; three pages give one Save and two
                // SaveAdd calls.
                for (int i = 1; i < frames.Count; i++)
                {
                    first.SaveAdd(frames[i], encoderParameters);
                }

                encoderParameters.Param[0] = new EncoderParameter(
                    System.Drawing.Imaging.Encoder.SaveFlag,
                    (long)EncoderValue.Flush);
                // The Flush call closes the multi-frame file opened by the first Save.
                first.SaveAdd(encoderParameters);
            } catch (Exception ex) {
                Console.WriteLine(ex);
                // Only a missing SaveAdd (libgdiplus) still leaves page 1 saved; any other
                // failure must reach the caller.
                if (!(ex is NotImplementedException)) throw;
            }
        }

        /// <summary>
        /// Drops any existing pages and starts a pad of one blank w by h page with the cursor on
        /// it.
        /// </summary>
        public Bitmap NewPad(int w, int h)
        {
            _pages = new ArrayList();
            _w = w;
            _h = h;
            Bitmap new_page = NewPage();
            _pages.Add(new_page);
            _currentPage = 0;

            return new_page;
        }

        /// <summary>
        /// Starts a fresh pad, then draws each frame of the file at the top-left of its own page.
        /// </summary>
        public Bitmap EditPad(string filename, int w, int h)
        {
            var new_page = NewPad(w, h);
            var bm = (Bitmap)PadManager.LoadImage(filename);
            // An unreadable file leaves just the one blank page.
            if (bm == null) return new_page;
            var graphics = Graphics.FromImage(new_page);

            graphics.DrawImage(bm, 0, 0);
            graphics.Dispose();

            // Frame 0 went onto the first page above; each later frame gets a page from AddPage.
            for (int i = 1; i < bm.GetFrameCount(FrameDimension.Page); i++)
            {
                bm.SelectActiveFrame(FrameDimension.Page, i);
                var page = AddPage();
                graphics = Graphics.FromImage(page);
                graphics.DrawImage(bm, 0, 0);
                graphics.Dispose();
            }
            bm.Dispose();
                
            // AddPage advanced the cursor once per extra frame, so it is reset to the first page.
            _currentPage = 0;
            return new_page;
        }

        /// <summary>
        /// Returns a blank page of the current pad size without adding it to the list.
        /// </summary>
        public Bitmap NewPage()
        {
            var new_page = new Bitmap(_w, _h);
            var graphics = Graphics.FromImage(new_page);
            graphics.Dispose();

            return new_page;
        }

        public Bitmap AddPage()
        {
            var new_page = NewPage();

            // Both branches place the page at cursor+1: with pages 0 to 2 and cursor 1, it becomes
            // index 2, old page 2 moves to 3, and the cursor ends at 2.
            if (_currentPage == _pages.Count - 1)
            {
                _pages.Add(new_page);
            }
            else
            {
                _pages.Insert(_currentPage+1, new_page);
            }

            _currentPage++;

            return new_page;
        }

        public Bitmap CopyPage()
        {
            var new_page = NewPage();

            if (_currentPage == _pages.Count - 1)
            {
                _pages.Add(new_page);
            }
            else
            {
                _pages.Insert(_currentPage + 1, new_page);
            }

            // The copy is already inserted after the cursor, so index cursor still holds the
            // source page.
            var graphics = Graphics.FromImage(new_page);
            graphics.DrawImage((Bitmap)_pages[_currentPage], 0, 0);
            graphics.Dispose();

            _currentPage++;

            return new_page;
        }

        /// <summary>
        /// Inserting at the cursor pushes the current page one place later, so the unchanged cursor
        /// now refers to the new page.
        /// </summary>
        public Bitmap InsertPage()
        {
            var new_page = NewPage();
            if (_currentPage == _pages.Count - 1)
            {
                _pages.Insert(_currentPage, new_page);
            }
            else
            {
                _pages.Insert(_currentPage, new_page);
            }

            return new_page;
        }

        /// <summary>
        /// Stops at page 0 and returns the page under the cursor either way.
        /// </summary>
        public Bitmap PrevPage()
        {
            if (_currentPage > 0) _currentPage--;
            return (Bitmap)_pages[_currentPage];
        }

        public Bitmap NextPage()
        {
            if (_currentPage < _pages.Count - 1) _currentPage++;
            return (Bitmap)_pages[_currentPage];
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect the pad directly.
        /// </summary>
        public ArrayList GetPad()
        {
            return _pages;
        }

        public void GotoFirstPage()
        {
            // Sets the cursor to the last index, so the next GetNextPage call wraps to index 0.
            _currentPage = _pages.Count-1;
        }

        public Bitmap GetNextPage()
        {
            // Wraps around: with 3 pages, cursor 2 becomes (2+1)%3 = 0.
            _currentPage = (_currentPage + 1) % _pages.Count;
            return (Bitmap)_pages[_currentPage];
        }

        /// <summary>
        /// Looks at the page before the cursor without moving it, returning null on page 0.
        /// </summary>
        public Bitmap GetPrevPage()
        {
            if (_currentPage > 0) return (Bitmap)_pages[_currentPage - 1];
            else return null;
        }

        /// <summary>
        /// Reads the whole file into memory and decodes from a MemoryStream; any read or decode
        /// error is printed and yields null.
        /// </summary>
        public static Image LoadImage(string path)
        {
            Image image = null;

            try
            {
                byte[] binary = File.ReadAllBytes(path);
                image = Image.FromStream(new MemoryStream(binary));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }

            return image;
        }
    }
}
