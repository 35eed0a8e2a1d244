/*
 * Takes a width, a height, an output TIFF path and an optional input TIFF path from the command
 * line. It opens the input through the shared PadManager, or starts a blank pad, then draws a dot
 * on the returned page and adds pages with CopyPage, AddPage and InsertPage. It then plays the pad
 * through once from the first page and saves it to the output path. With fewer than three
 * arguments it prints usage and returns 1.
 */
using System;
using System.Drawing;

namespace FlipPad
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: FlipPadExample <width> <height> <out.tif> [in.tif]");
                return 1;
            }

            var w = int.Parse(args[0]);
            var h = int.Parse(args[1]);
            var pad = PadManager.GetInstance();
            // With a fourth argument the pad is loaded from that file, otherwise a new pad of the
            // given size is made.
            var page = args.Length > 3 ? pad.EditPad(args[3], w, h) : pad.NewPad(w, h);

            var graphics = Graphics.FromImage(page);
            // Fills the 8 by 8 box at the page's top-left corner.
            graphics.FillEllipse(Brushes.Black, 0, 0, 8, 8);
            graphics.Dispose();

            pad.CopyPage();
            pad.AddPage();
            pad.InsertPage();
            var count = pad.GetPad().Count;
            Console.WriteLine("pages: " + count);

            pad.GotoFirstPage();
            // GetNextPage is called count times after GotoFirstPage, which per the playback test
            // visits each page once in order.
            for (int i = 0; i < count; i++)
            {
                pad.GetNextPage();
                var onion = pad.GetPrevPage() != null ? "with" : "without";
                Console.WriteLine("page " + (i + 1) + " " + onion + " onion skin");
            }

            pad.SaveCurrentPad(args[2]);
            Console.WriteLine("saved " + args[2]);
            return 0;
        }
    }
}
