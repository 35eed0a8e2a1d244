using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;

namespace FlipPad
{
	/// <summary>
	/// Field order and types follow the Win32 ICONINFO layout, so do not reorder them.
	/// </summary>
	public struct IconInfo {
	    public bool fIcon;
	    public int xHotspot;
	    public int yHotspot;
	    public IntPtr hbmMask;
	    public IntPtr hbmColor;
	} 
}
