/*
 * Value type grouping an icon flag, hotspot coordinates and two native handles.
 */
using System;

namespace FlipPad
{
	public struct IconInfo {
	    public bool fIcon;
	    public int xHotspot;
	    public int yHotspot;
	    public IntPtr hbmMask;
	    public IntPtr hbmColor;
	} 
}
