/*
 * A help-link panel variant that sizes itself to its text, up to a 400-pixel text area. It also
 * adds a close button in the header and shows a move cursor over empty space. It overrides the
 * base class's scroll setup, hit test, cursor and title drawing. Link layout, link drawing and
 * mouse handling stay in UHelpLink, which calls these overrides.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using View;

public class UHLFlow : UHelpLink {
	private static int MAXHGT = 400;

	// *****************
	// 変数宣言
	// *****************
	// メソッド宣言
	public UHLFlow(DSend ds, DGet dg) {
		dSend = ds;
		dGet = dg;

		DoStart();
		InitCtrl();

		// ResizeAct skips UpdateLinkRect while TabStop is true, so the flag is raised only around
		// the width change to keep that resize from relaying out the links.
		TabStop = true;
		Width = 300;
		TabStop = false;
	}
	public UHLFlow() {
	}

	/// <summary>
	/// Unlike the base version, the text area follows the text height and the control height is
	/// derived from it. For example, textH 650 gives sMaxY 250 and dispH 400 with the scroll bar
	/// on, while textH 120 gives dispH 120 and scrY -1, so no bar is drawn.
	/// </summary>
	protected sealed override void UpdateScroll(){
		dispH = textH;
		sTxY = 0;
		if(dispH > MAXHGT){
			sMaxY = dispH - MAXHGT;
			dispH = MAXHGT;
			scrY = 0;
		}else
			scrY = -1;

		int hgt = Padding.Bottom + HBDWID + headH + dispH;
		TabStop = true;
		Height = hgt;
		AllDisp();
		TabStop = false;
	}
	protected sealed override int GetSelInd(Point pt) {
		if(pt.X < Padding.Left)
			return -1;

		int rw = Width - Padding.Right;

		if(pt.X > rw){
			if(scrY < 0)
				return -1;

			Rectangle r = new Rectangle(rw,
										HBDWID+headH,
										SBARWID<<1, dispH);

			if(r.Contains(pt))
				return (int)EUBtn.SCR;
			else
				return -1;
		}
		// The close hit area is the header band's last BSIZE pixels before the right padding. It
		// cannot overlap the links, which start below HBDWID+headH.
		if(pt.Y < headH && 
			pt.Y > Padding.Top && 
			pt.X > Width - BSIZE - Padding.Right)
			return (int)EUBtn.CLOSE;

		if(pt.Y > HBDWID+headH){
			int bottom = Height - Padding.Bottom;
			if(pt.Y < bottom){
				int i = 0;
				foreach (VRLink vr in vrAry) {
					int j = 0;
					if(j < vr.rAry.Length){
						do {
							Point ptI = new Point(pt.X, pt.Y + sTxY);
							if(vr.rAry[j].Contains(ptI))
								return i;
							j++;
						} while (j < vr.rAry.Length);
					}
					i++;
				}
			}
		}
		return -1;
	}
	protected sealed override void CursorChange(int ind){
		if(ind == -1){
			Cursor = Cursors.SizeAll;
		}else if(Cursor != Cursors.Default)
			Cursor = Cursors.Default;
	}
	protected sealed override void CloseBtnDisp(bool sel){
		Pen p;
		Graphics g = bg.Graphics;
		if(sel)
			p = new Pen(Color.FromArgb(255,255,120));
		else
			p = new Pen(Color.Black);
		Rectangle r;
		int lft = Width - BSIZE - Padding.Right;
		r = new Rectangle(lft, Padding.Top, BSIZE, BSIZE);

		g.DrawRectangle(p, r);
		g.DrawLine(p,r.X,r.Y,r.Right, r.Bottom);
		g.DrawLine(p,r.X,r.Bottom,r.Right, r.Y);
		p.Dispose();

	}
	protected sealed override void TitleDisp(){	
		Graphics g = bg.Graphics;

		StringFormat sf = new StringFormat();
		sf.LineAlignment = StringAlignment.Center;

		RectangleF rect;
		Rectangle r;
		Font f =
			new Font(Font.FontFamily, Font.Size + 1f, FontStyle.Bold);

		// The title width stops BSIZE pixels short of the right so the text does not run under the
		// close button.
		int lft = Width - BSIZE;
		r = new Rectangle((int)Padding.Left, (int)WAKU,
							(lft-Padding.Horizontal),
							headH-WAKU);

		rect = (RectangleF) r;
		g.DrawString(title, f, Brushes.Black, rect, sf);
		f.Dispose();
		sf.Dispose();
	}
}
