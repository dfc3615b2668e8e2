/*
 * Draws a panel of help text pieces under a title header, with a vertical scroll bar on the right.
 * Each VRLink is a group of rectangles with the strings drawn in them. Link rectangles are kept in
 * unscrolled text coordinates, and sTxY is the pixel offset subtracted when drawing and added when
 * hit-testing. scrY is both the thumb position along the track and a flag, where -1 means no
 * scrolling. MsDown records the pressed index in dropInd, and MsUp acts only if the release lands
 * on the same index. Everything is drawn into bg and shown by bg.Render.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Collections;
using View;

public partial class UHelpLink : UControl {
	// *****************
	// 定数宣言

	protected static short BSIZE = 15;
	protected static short SBARWID = 12;
	protected static short WAKU = 2;
	protected static short HBDWID = 8;
	protected static string[] EXPSP = {"\r\n*****************\r\n"};
	protected static short SPBDWID = 6;
	protected static short MINWID = 50;
	protected static int PNTWAKU = 5;
	protected static int PNTTOP = 18;
	// *****************
	// 変数宣言

	protected string title;
	protected ArrayList rtAry;
	/// <summary>
	/// Holds one VRLink per selectable link; its index is what GetSelInd returns and what
	/// HLRectDisp draws.
	/// </summary>
	protected ArrayList vrAry;
	protected Image bImg;
	protected int textH;
	/// <summary>
	/// The largest value sTxY may take: the text height beyond the visible area.
	/// </summary>
	protected int sMaxY;
	protected int sTxY;
	/// <summary>
	/// Thumb offset in pixels within the track, or -1 when the text fits and no scroll bar is
	/// drawn.
	/// </summary>
	protected int scrY;
	protected int dispH;
	protected int headH;
	// *****************
	// 列挙宣言
	public enum DISP {NML, NXPT, PT}
	/// <summary>
	/// Button codes are negative so they never clash with -1 (nothing hit) or with link indices 0
	/// and up: SCR is -4, TL -3 and CLOSE -2.
	/// </summary>
	protected enum EUBtn {MIN=-5, SCR, TL, CLOSE}
	// ****************
	// 構造体宣言

	public struct VRLink {
		/// <summary>
		/// The rectangles and strings are parallel: HLRectDisp draws tAry[i] in rAry[i].
		/// </summary>
		public RectangleF[] rAry;
		public string[] tAry;
	}
	public struct VRText {
		public DISP disp;
		public string text;
		public int hgt;
	}
	// *****************
	// メソッド宣言

	public UHelpLink(DSend ds, DGet dg) {
		dSend = ds;
		dGet = dg;

		DoStart();
		InitCtrl();
	}
	public UHelpLink() {
	}
	protected void InitCtrl(){
		// The wider right padding leaves the column that GetSelInd and SBarDisp use for the scroll
		// bar.
		Padding pad = new Padding(10, 10, 20, 10);
		Padding = pad;

		vrAry = new ArrayList();
		rtAry = new ArrayList();

		string ip = "./data/ques.gif";
		// bImg stays null when the image file is absent.
		if(File.Exists(ip)){
			bImg = new Bitmap(ip);
		}
	}
	public void Update(string text, string title){
		// The layout is rebuilt only when the text or title actually changed. The hover, press and
		// selection indices are reset because the old link indices no longer apply.
		if(!title.Equals(this.title) || !text.Equals(Text)){
			selInd = -1;
			mmInd = -1;
			dropInd = -1;
			Text = text;
			this.title = title;
			UpdateLinkRect();
		}
	}
	public void HLScroll(int plus){
		if(scrY >= 0){
			// The wheel direction is inverted into a 5-pixel thumb step, so a negative plus moves
			// the thumb down.
			const int ORG_PLUS = 5;
			if(plus < 0)
				plus = ORG_PLUS;
			else
				plus = -ORG_PLUS;

			int old_sc = scrY + plus;

			int BDWID = SBARWID<<1;	// バーBtn両端分
			int dh = dispH - BDWID;	// 実際の差分は iの最大値分

			int sc;
			if(old_sc <= 0){
				sc = 0;
				old_sc = 0;
			}else if(old_sc < dh){
				// The thumb position is mapped proportionally onto the text offset. For example,
				// dispH 400 gives a track dh of 376, and with sMaxY 250 a thumb at 188 scrolls the
				// text by 125.
				sc = sMaxY * old_sc/ dh;
			}else{
				sc = sMaxY;
				old_sc = dh;
			}
			
			// Nothing is redrawn when the mapped offset is unchanged, so a clamped step at either
			// end does no drawing.
			if(sc != sTxY){
				scrY = old_sc;
				sTxY = sc;
				SBarDisp();
				SBtnDisp(false);
				HelpAllDisp();
			
				bg.Render();

			}
		}
	}
	protected sealed override void ResizeAct() {
		if(!TabStop){
			UpdateLinkRect();
		}
	}
	protected override int GetSelInd(Point pt) {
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
		else if(pt.Y > HBDWID+headH){
			int y = Height - Padding.Bottom;
			if(pt.Y < y){
				int i = 0;
				foreach (VRLink vr in vrAry) {
					int j = 0;
					if(j < vr.rAry.Length){
						do {
							// The point is shifted by sTxY into the unscrolled coordinates the
							// link rectangles are stored in.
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
	protected sealed override void DropMove(Point pt) {
		switch(dropInd){
			case (int)EUBtn.SCR:
				if(scrY >= 0){
					// This is the drag position below the track top, less one button width. It is
					// clamped and mapped exactly as in HLScroll, so the thumb and the text stay in
					// step.
					int ch = pt.Y - HBDWID - SBARWID - headH;
					int BDWID = SBARWID<<1;	// バーBtn両端分
					int dh = dispH - BDWID;	// 実際の差分は iの最大値分

					int sc;
					if(ch <= 0){
						sc = 0;
						ch = 0;
					}else if(ch < dh){
						sc = sMaxY * ch/ dh;
					}else{
						sc = sMaxY;
						ch = dh;
					}
					if(sc != sTxY){
						scrY = ch;
						sTxY = sc;
						HelpAllDisp();
						SBarDisp();
						SBtnDisp(true);

						bg.Render();

					}
				}
				break;
			// A drag that started on empty space is handed to FlowMove, which does nothing in this
			// class.
			case -1:
				FlowMove(pt);
				break;
		}
	}
	protected override void MsDown() {
		dropInd = mmInd;
		switch(mmInd){
			case (int)EUBtn.SCR:
				SBtnDisp(true);
				bg.Render();
				break;
			case -1:
				break;
			default:
				ItemDisp(mmInd, true);
				bg.Render();
				break;
		}
	}
	protected sealed override void MsUp() {
		// A click counts only when the press and the release hit the same index; any other release
		// just clears dropInd.
		if(dropInd == mmInd){
			dropInd = -1;
			switch(mmInd){
				case -1:
					break;
				case (int)EUBtn.SCR:
					ItemDisp(mmInd, true);
					bg.Render();
					break;
				case (int)EUBtn.CLOSE:
					PushBtn(mmInd);
					break;
				default:
					if(mmInd >= 0){
						PushBtn(mmInd);
						ItemDisp(mmInd, true);
						bg.Render();
					}
					break;
			}
		}
		dropInd = -1;

	}

	protected void UBtnDisp(short ind, bool select){
		switch(ind){
			case (int)EUBtn.SCR:
				SBtnDisp(select);
				break;
			case (int)EUBtn.CLOSE:
				CloseBtnDisp(select);
				break;
			case (int)EUBtn.TL:
				TitleDisp();
				break;
		}
	}
	protected void UBtnAllDisp(){
		// Walks CLOSE (-2) and TL (-3) only; the loop stops before SCR, whose thumb AllDisp draws
		// separately when scrolling is on.
		short i = (short)EUBtn.CLOSE;
		do{
			UBtnDisp(i, false);
			i--;
		}while(i > (int)EUBtn.SCR);
	}
	protected override void ItemDisp(int ind, bool select) {
		switch(ind){
			case (int)EUBtn.SCR:
			case (int)EUBtn.CLOSE:
			case (int)EUBtn.TL:
				UBtnDisp((short)ind, select);
				break;
			case -1:
				break;
			default:
				HLRectDisp(ind, select);
				break;
		}

		if(select)
			CursorChange(ind);

	}
	protected void BdrDisp() {
		Pen p;

			p = new Pen(ForeColor, (float)WAKU);
            p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;


			Rectangle r = new Rectangle(0,0,Width,Height);
			bg.Graphics.DrawRectangle(p, r);

			
            // The same pen, narrowed to half of HBDWID, draws the line that separates the header
            // from the text.
            p.Width = (float)(HBDWID*0.5);
            int hgt = (int)p.Width + headH;

			bg.Graphics.DrawLine(p, Padding.Left, hgt, Width - Padding.Horizontal, hgt);
			p.Dispose();
	}
	protected void HLRectDisp(int ind, bool select) {
		VRLink vld = (VRLink)vrAry[ind];
		Color r, c;

		int i;

		Graphics g = bg.Graphics;
		PointF pt;
		RectangleF rect, tRect;

		int top = HBDWID + headH;
		int bott = Height - Padding.Bottom;

		i = 0;
		
		if(i < vld.rAry.Length){
			float off = (float)top;
			do{
				tRect = vld.rAry[i];
				tRect.Y -= sTxY;
				// Pieces scrolled above the text area are skipped, and the loop ends at the first
				// piece whose top lies below the bottom edge.
				if(tRect.Bottom >= off){
					if(tRect.Top > bott)
						break;


					r = new Color();
					c = new Color();
					// Selected pieces swap colours: the fill becomes red while pressed or blue
					// otherwise, and the text and underline take the box colour.
					if(select){
						Color t;
						if(dropInd == ind)
							t = Color.Red;
						else
							t = Color.Blue;
						r = t;
						c = GetSetColor(CK_HL.BOX);
					}else{
						r = GetSetColor(CK_HL.BOX);
						c = Color.Blue;
					}

					rect = tRect;
					// The fill is shrunk by one pixel at the top. The underline runs along the
					// bottom edge, and the text is placed one pixel below the piece's top.
					rect.Y++;
					rect.Height--;
					using(SolidBrush b = new SolidBrush(r)) g.FillRectangle(b, rect);
					using(Pen p = new Pen(c)) g.DrawLine(p, tRect.X,
								tRect.Bottom, tRect.Right,
								tRect.Bottom);
					tRect.Y++;

					pt = tRect.Location;
					using(SolidBrush b = new SolidBrush(c)) g.DrawString(vld.tAry[i],
									Font,
									b,
									pt);
				}
				i++;
			}while(i < vld.rAry.Length);
		}
	}
	protected void SBarDisp(){
		Graphics g = bg.Graphics;
		RectangleF tRect;
		int wid = SBARWID;
		int bdWid = HBDWID;
		int dh = dispH;
		int h = headH;

		// The track runs from the header line down dispH minus one button width, two pixels right
		// of the padding edge.
		tRect = new RectangleF(Width - Padding.Right + 2f,
								bdWid + h,
								wid, dh-wid);

		Color bc = Color.White, wc;

		wc = GetSetColor(CK_HL.SBAR);

		GP.InOutCvBar(g, 1f, tRect, wc, bc, true);
	}
	protected void SBtnDisp(bool sel){
		Graphics g = bg.Graphics;
		Color r;
		// The thumb is red while being dragged, light yellow when sel is set, and the SBTN colour
		// otherwise. It is an 8-pixel square placed scrY below the track top.
		if(dropInd != (int)EUBtn.SCR){
			Color c;
			if(sel){
				c = Color.FromArgb(255, 255, 120);
			}else{
				c = GetSetColor(CK_HL.SBTN);
			}
			r = c;
		}else{
			r = Color.Red;
		}

		RectangleF tRect;
		int wid = SBARWID;
		int bdWid = HBDWID;
		int h = headH;

		tRect = new RectangleF(Width - Padding.Right + 4f,
								bdWid + h + (float)scrY + 2f,
								wid - 4f, wid - 4f);

		Color bc = Color.White;

		GP.InOutCrcl(g, 1f, tRect, r, bc, false);
	}
	public sealed override void AllDisp(){
		Color col = BackColor;
		bg.Graphics.Clear(col);

		HelpAllDisp();

		BdrDisp();

		UBtnAllDisp();

		// The scroll bar is drawn only when UpdateScroll found more text than fits.
		if(scrY > -1){
			SBarDisp();
			SBtnDisp(false);
		}
		// ItemDisp with -1 draws nothing but calls CursorChange(-1), which sets the cursor for
		// empty space.
		ItemDisp(-1, true);
		bg.Render();
	}
	/// <summary>
	/// In this fixed-height version, the visible area is whatever the current Height leaves under
	/// the header, and any overflow becomes sMaxY.
	/// </summary>
	virtual protected void UpdateScroll(){
		dispH = textH;
		sTxY = 0;
		if(dispH > (Height-HBDWID-headH-Padding.Bottom)){
			sMaxY = dispH - (Height-HBDWID-headH-Padding.Bottom);
			dispH = Height-HBDWID-headH-Padding.Bottom;

			scrY = 0;
		}else
			scrY = -1;

		AllDisp();
	}
	virtual protected void FlowMove(Point pt){
	}
	virtual protected void CursorChange(int ind){
	}
	virtual protected void CloseBtnDisp(bool sel){}
	virtual protected void TitleDisp(){	
		Graphics g = bg.Graphics;

		StringFormat sf = new StringFormat();
		sf.LineAlignment = StringAlignment.Center;

		RectangleF rect;
		Rectangle r;
		Font f =
			new Font(Font.FontFamily, Font.Size + 1f, FontStyle.Bold);

		r = new Rectangle(this.Padding.Left, (int)WAKU,
							(Width-Padding.Horizontal),
							headH-WAKU);
		rect = (RectangleF) r;

		g.DrawString(title, f, Brushes.Black, rect, sf);
		f.Dispose();
		sf.Dispose();
	}

}
