/*
 * Implements a colour editor panel with three gradient bars (brightness, saturation and hue), a
 * button showing the colour they produce, a button holding the colour to restore, and a legend of
 * colour swatches grouped in titled rows. Mouse handling runs in three steps: GetSelInd maps a
 * point to a hit code, SameMsMove drags a preview marker along a bar, and MsDown and MsUp commit a
 * bar position, apply or restore a colour, or select a swatch. MakePalet turns the three bar
 * positions into an RGB colour. PutColor writes a colour into the selected swatch's entry in the
 * colour set and reports it through dSend. Most drawing goes to bg.Graphics and appears on the
 * next bg.Render call.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Drawing2D = System.Drawing.Drawing2D;

public class UColorEdit : UControl {

	private static int TBSZ = 10;	//	タイトル部高さ

	private static int PWID = 255;	//	カラー選択部幅
	private static int PHGT = 20;	//	カラー選択部高さ
	private static int PMGN = 10;	//	カラー選択部間隔
	private static int SELHGT = 5;	//	三角選択部高さ

	private static int MHGT = 40;	//	ボタン部高さ
	private static int MWID = 120;	//	ボタン部幅

	private static int HEADHGT = 140;	//	ボタン開始位置

	private static int MHNSZ = 25;	//	色名部サイズ
	private static int HMGN = 18;	//	色名部水平間隔
	private static int VMGN = 25;	//	色名部垂直間隔

//	UEBTN_Value
	private enum EUBtn : int {
		/// <summary>
		/// The codes are negative so that every non-negative hit code from GetSelInd means a legend
		/// swatch. -1 is both MV and the "nothing hit" result.
		/// </summary>
		MV = -1,
		SCOL = -2,
		PALET = -3,
		GRAY = -4,
		COLOR = -5,
		MONO = -6,
		CLOSE = -7,
		MIN = -8,
	}
	/// <summary>
	/// Preview position (0..PWID) shared by all three bars; MsDown copies it into the committed
	/// index of the bar that was hit.
	/// </summary>
	private int paletInd;
	/// <summary>
	/// Committed marker positions, each 0..PWID, drawn as orange triangles above their bars.
	/// </summary>
	private int monoInd;
	private int colorInd;
	private int grayInd;

	/// <summary>
	/// Colour last computed by MakePalet; it is compared there so that an unchanged colour is not
	/// redrawn or sent again.
	/// </summary>
	private Color paletColor;
	/// <summary>
	/// One legend row: key is passed as CKEY to the colour set, and strAry holds one label per
	/// swatch, so its length sets the number of swatches.
	/// </summary>
	public struct ColorAry {
		public int key;
		public string[] strAry;
		public string title;
		public ColorAry(string t, int k, string[] ary) {
			key = k; title = t; strAry = ary;
		}
	}

	/// <summary>
	/// The colour set, stored boxed; every read and write casts it to View.VColorSet.
	/// </summary>
	private ValueType vcSet;
	private ArrayList colorAry;

	/// <summary>
	/// If DoStart or InitCtrl throws, fin stays false and the finally block disposes the control
	/// before the exception leaves. A non-null cSet that is not a value type fails the ValueType
	/// cast the same way.
	/// </summary>
	public UColorEdit(DSend ds, DGet dg, object cSet) {
		bool fin = false;
		try {
			this.dSend = ds;
			this.dGet = dg;
			this.vcSet = (ValueType)cSet;

	//	ユーザーコントロールの統一条件設定
			this.DoStart();
	//	表示内容特有の設定
			this.InitCtrl();
			fin = true;
		} finally {
			if (!(fin)) {
				this.Dispose(true);
			}
		}
	}

	private void InitCtrl() {	//	個別処理初期設定
//	マージンと幅を設定
		int padVal = PMGN / 2;
		// Top padding is TBSZ*2 + PMGN/2 + 1 = 26, which leaves room for the title row and the
		// close-button row above the first bar.
		Padding ps = new Padding(10, TBSZ * 2 + padVal +1 , 12, 5);
		this.Padding = ps;
		this.Font = new Font(this.Font.FontFamily, 7F);
		this.colorAry = new ArrayList();
//
		this.monoInd = 100;
		this.colorInd = 100;
		this.grayInd = 100;
		// Starts all three bars at 100 and sends the resulting colour to the selected entry, if
		// there is one.
		this.MakePalet(100, 100, 100, false);
//	表示色の設定
		Color colorB = Color.White;
		this.BackColor = colorB;
		Color colorF = Color.Black;
		this.ForeColor = colorF;

		this.Cursor = Cursors.SizeAll;
	}

	/// <summary>
	/// Appends rows rather than replacing them, then resizes the control to fit every row. Call
	/// DeleteColor first to start over.
	/// </summary>
	public void UpdateColor(ArrayList cAry) {
		this.colorAry.AddRange(cAry);
	//	表示サイズ決め
		int maxHin = 0;
		foreach (ColorAry ar in this.colorAry) {
			int ln = ar.strAry.Length;
			if (maxHin < ln) {
				maxHin = ln;
			}
		}
		// Example: two rows of 8 labels give allW = 43*8 = 344, which exceeds PWID. allH is
		// 2*50+25 = 125, so the size is (22+344, 31+140+125) = (366, 296).
		int allW = (MHNSZ + HMGN) * maxHin;
		if (allW < PWID) {
			allW = PWID;
		}
		int allH = this.colorAry.Count * (VMGN + MHNSZ) + VMGN;
//	レジェンド領域分の高さを普通追加
		int titHei = HEADHGT + allH;
		Size siz = new Size(this.Padding.Horizontal + allW,
			 	this.Padding.Vertical + titHei);
		this.Size = siz;
//
		this.AllDisp();
	}

	/// <summary>
	/// Keeps the size set by UpdateColor. Without a redraw, the old swatches stay on screen until
	/// the next AllDisp.
	/// </summary>
	public void DeleteColor(bool redraw) {
		this.colorAry.Clear();
		if (redraw) {
			this.AllDisp();
		}
	}
	/// <summary>
	/// Coordinates are made relative to the padding. The legend is tested against the same 50-pixel
	/// row pitch and 43-pixel column pitch that MihonDisp uses to draw it.
	/// </summary>
	protected override sealed int GetSelInd(Point pt) {	//	案内無しボタン部
		int nInd;
		int hNInd;
		int vNInd;
		int fSiz;
		int hPos;
		int vPos;
		hPos = pt.X - Padding.Left;
		vPos = pt.Y - Padding.Top;
		if (vPos > HEADHGT)  {	//　凡例部
			vPos = vPos - HEADHGT;
			fSiz = MHNSZ + VMGN;
			// The first VMGN pixels of each row band hold the row title, so they hit nothing. The
			// swatch itself lies in the last MHNSZ pixels of the band.
			if (vPos % fSiz < VMGN) {
				return -1;
			}
			if (hPos % (HMGN + MHNSZ) > MHNSZ) {
				return -1;
			}
			vNInd = vPos / fSiz;
			if (vNInd >= this.colorAry.Count) {
				return -1;
			}
			fSiz = HMGN + MHNSZ;
			hNInd = hPos / fSiz;
			if  (hNInd >= ((ColorAry)(this.colorAry[vNInd])).strAry.Length) {
				return -1;
			}
			// Example: hPos 50 and a legend offset of 80 give 80%50 = 30 (in a swatch) and 50%43 =
			// 7, which yields row 1, column 1 and code 11. ItemDisp, GetSelColor and PutColor
			// decode the code with /10 and %10.
			nInd = vNInd * 10 + hNInd;
			return nInd;
		} else {
			if (pt.Y < TBSZ) {	//	タイトル部
				return -1;
			}
			// The close test uses raw pt.Y and the control width, matching the box drawn by
			// CloseBtnDisp.
			if (pt.Y < TBSZ * 2) {	//	閉じるボタン部
				hPos = pt.X + TBSZ * 2 - Width;
				if (hPos > 0 && hPos < TBSZ) {
					return (int)EUBtn.CLOSE;
				} else {
					return -1;
				}
			}
			// The bottom MHGT pixels above the legend hold the palette button on the left and the
			// restore button on the right.
			if (vPos >= HEADHGT - MHGT) {	//	ボタン部領域
				if (hPos <= MWID && hPos >= 0) {
					return (int)EUBtn.PALET;
				} else if (hPos >= PWID - MWID && hPos < PWID) {
					return (int)EUBtn.SCOL;
				} else {
					return -1;
				}
			}
			// Each test first removes the gap above a bar. Because vPos <= PHGT also accepts
			// negative values, the gap and marker strip above a bar count as part of that bar.
			vPos = vPos - PMGN;
			if (vPos <= PHGT) {	//	単色ボタン部
				if (hPos >= -SELHGT && hPos <= PWID + SELHGT) {
					return (int)EUBtn.MONO;
				} else {
					return -1;
				}
			}
			vPos = vPos - PHGT - PMGN;
			if (vPos <= PHGT) {	//	灰色ボタン部
				if (hPos >= -SELHGT && hPos <= PWID + SELHGT) {
					return (int)EUBtn.GRAY;
				} else {
					return -1;
				}
			}
			vPos = vPos - PHGT - PMGN;
			if (vPos <= PHGT) {	//	色相ボタン部
				if (hPos >= -SELHGT && hPos <= PWID + SELHGT) {
					return (int)EUBtn.COLOR;
				} else {
					return -1;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// While the pointer stays on a bar, the pointer's x position becomes the preview index. The
	/// matching SelDisp(1) draws the blue marker, redraws the dependent bars and sends the preview
	/// colour.
	/// </summary>
	protected override sealed void SameMsMove(Point pt) {

//		選択領域判定
		switch (this.mmInd) {
			case (int)EUBtn.MONO:	//	単色選択ボタン
				pt.X = pt.X -this.Padding.Left;
				int monoInd;
				// Clamped so that the index stays in 0..PWID even when the pointer goes past
				// either end of the bar.
				if (pt.X <= 0) {
					monoInd = 0;
				} else if (pt.X > UColorEdit.PWID) {
					monoInd = UColorEdit.PWID;
				} else {
					monoInd = pt.X;
				}
				// Redraws and sends only when the preview index moves, not on every mouse event.
				if (monoInd != this.paletInd) {
					this.paletInd = monoInd;
					this.MonoSelDisp(1);
					this.bg.Render();
				}
				break;
			case (int)EUBtn.COLOR:	//	色相ボタン
				pt.X = pt.X -this.Padding.Left;
				int colorInd;
				if (pt.X <= 0) {
					colorInd = 0;
				} else if (pt.X > UColorEdit.PWID) {
					colorInd = UColorEdit.PWID;
				} else {
					colorInd = pt.X;
				}
				if (colorInd != this.paletInd) {
					this.paletInd = colorInd;
					this.ColorSelDisp(1);
					this.bg.Render();
				}
				break;
			case (int)EUBtn.GRAY:	//	色の深さボタン
				pt.X = pt.X -this.Padding.Left;
				int grayInd;
				if (pt.X <= 0) {
					grayInd = 0;
				} else if (pt.X > UColorEdit.PWID) {
					grayInd = UColorEdit.PWID;
				} else {
					grayInd = pt.X;
				}
				if (grayInd != this.paletInd) {
					this.paletInd = grayInd;
					this.GraySelDisp(1);
					this.bg.Render();
				}
				break;
			default:
				break;
		}
		return;
	}

	protected override sealed void MsDown() {

		// Remembers the pressed target so that MsUp can treat a release on the same target as a
		// click.
		this.dropInd = mmInd;
		switch (this.mmInd) {
			case (int)EUBtn.MONO:	//	単色選択ボタン
				// Commits the preview position last stored in paletInd, so the orange marker jumps
				// to where the blue one was.
				this.monoInd = this.paletInd;
				this.MonoSelDisp(1);
				this.bg.Render();
				break;
			case (int)EUBtn.COLOR:	//	色相ボタン
				this.colorInd = this.paletInd;
				this.ColorSelDisp(1);
				this.bg.Render();
				break;
			case (int)EUBtn.GRAY:	//	色の深さ
				this.grayInd = this.paletInd;
				this.GraySelDisp(1);
				this.bg.Render();
				break;
			case (int)EUBtn.PALET:	//	設定ボタン
				this.SetPaletColor();
				this.bg.Render();
				break;
			case (int)EUBtn.SCOL:	//	選択色ボタン
				this.RestoreColor();
				this.bg.Render();
				break;
			default:	//	凡例ボタン
				break;
		}
		return;
	}

	protected override sealed void MsUp() {

		// A release over a different target from the press cancels the click.
		if (this.dropInd != this.mmInd) {
			this.dropInd = -1;
		} else {
			this.dropInd = -1;
			if (this.mmInd >= 0) {	//	色凡例ボタン領域
				int prInd = this.selInd;
				if (prInd != this.mmInd) {
					this.selInd = this.mmInd;
					// selInd is updated first, so the old swatch redraws without its red frame and
					// the new one gets it. SColDisp then captures the restore colour for the new
					// entry.
					this.ItemDisp(prInd, false);
					this.ItemDisp(this.mmInd, true);
					this.SColDisp(false);
					this.bg.Render();
				}
			} else if (this.mmInd == (int)EUBtn.CLOSE) {	//	ボタン領域
				this.Close();
			}
		}
		return;
	}

	/// <summary>
	/// Maps a hit code to its drawing routine with a hover flag. For the bars, hovering previews
	/// the paletInd colour, and leaving redraws with the committed index and sends setColor again.
	/// </summary>
	protected override sealed void ItemDisp(int ind, bool select) {	//	案内無しボタン部

		switch (ind) {
			case (int)EUBtn.CLOSE:
				this.CloseBtnDisp(select);
				break;
			case (int)EUBtn.MONO:
				this.MonoSelDisp((short)(select ? 1 : 0));
				break;
			case (int)EUBtn.COLOR:
				this.ColorSelDisp((short)(select ? 1 : 0));
				break;
			case (int)EUBtn.GRAY:
				this.GraySelDisp((short)(select ? 1 : 0));
				break;
			case (int)EUBtn.PALET:
				this.PaletDisp(select);
				break;
			case (int)EUBtn.SCOL:	//	選択色ボタン
				this.SColDisp(select);
				break;
			// A previous selection of -1 lands here, so the first selection draws no swatch for
			// the old index.
			case (int)EUBtn.MV:
				this.Cursor = Cursors.SizeAll;
				return;
			default:	//	凡例ボタン部
				int i = ind / 10;
				int j = ind - (i * 10);
				this.MihonDisp(i, j, select);
				break;
		}
		this.Cursor = Cursors.Default;
	}

//	全体表示
	public override sealed void AllDisp() {

		// Redraws the whole control from the committed state. The -1 passed to each SelDisp call
		// redraws only the markers and sends nothing.
		int i;
//	土台となるウィンドウの描画
		Graphics gra = this.bg.Graphics;
		Color c = this.BackColor;
		gra.Clear(c);
		Pen p = new Pen(this.ForeColor, 3.0f);
		Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
		gra.DrawRectangle(p, r);
		p.Dispose();
//
		this.MonoDisp();
		this.MonoSelDisp(-1);
		this.GrayDisp(this.monoInd, this.colorInd);
		this.GraySelDisp(-1);
		this.ColorDisp(this.monoInd, this.grayInd);
		this.ColorSelDisp(-1);
		this.PaletDisp(false);
		this.SColDisp(false);
		this.CloseBtnDisp(false);
		int cy = 0;
		foreach (ColorAry ar in this.colorAry) {
			int hin = ar.strAry.Length;
//	タイトル
			int ypos = (MHNSZ + VMGN) * cy - this.Font.Height -1 + this.Padding.Top + VMGN ;
			gra.DrawString("【" + ar.title + "】", this.Font,
				Brushes.Black, this.Padding.Left, HEADHGT + ypos);
			for (i = 0; i < hin; i += 1) {
				this.MTextDisp(cy, i);
				this.MihonDisp(cy, i, false);
			}
			cy += 1;
		}
		this.bg.Render();
	}

	/// <summary>
	/// Outlined box with a cross, yellow while hovered. It occupies the area that GetSelInd reports
	/// as CLOSE.
	/// </summary>
	private void CloseBtnDisp(bool sel) {
		Graphics gra = this.bg.Graphics;
		Rectangle r = new Rectangle(Width - TBSZ * 2 , TBSZ, TBSZ, TBSZ);
		Color c;
		if (sel) {
			c = Color.FromArgb(255, 255, 120);
		} else {
			c = Color.Black;
		}
		Pen p = new Pen(c, 1.0f);
		gra.DrawRectangle(p, r);
		gra.DrawLine(p, r.X, r.Y, r.Right, r.Bottom);
		gra.DrawLine(p, r.X, r.Bottom, r.Right, r.Y);
		p.Dispose();
	}

	/// <summary>
	/// The first bar runs from black on the left to white on the right, so an x position reads as
	/// brightness.
	/// </summary>
	private void MonoDisp() {
		Graphics gra = this.bg.Graphics;
		Rectangle rct = new Rectangle(this.Padding.Left, PMGN + this.Padding.Top, UColorEdit.PWID, UColorEdit.PHGT);
//	色変化説明用の線と色の設定
		Color tmpcr2 = Color.White;
		Color tmpcr1 = Color.Black;
		Point st = new Point(rct.X - 1, 0);
		Point ed = new Point(rct.X - 1 + UColorEdit.PWID, 0);
		Drawing2D.LinearGradientBrush laBr =
		 new Drawing2D.LinearGradientBrush(st, ed, tmpcr1, tmpcr2);
		gra.FillRectangle(laBr, rct);
		laBr.Dispose();
	}

	private void MonoSelDisp(short s) {
		Color c;
		int spInd;
		Graphics gra = this.bg.Graphics;
		// The strip of height SELHGT directly above the bar is cleared before the markers are
		// drawn again, which erases the old triangles.
		Rectangle r = new Rectangle(this.Padding.Left - SELHGT, PMGN + this.Padding.Top - SELHGT,
		 UColorEdit.PWID + (SELHGT << 1), SELHGT);
		SolidBrush sB = new SolidBrush(this.BackColor);
		gra.FillRectangle(sB, r);
		sB.Dispose();
		c = Color.Orange;
		this.TriDisp(gra, this.Padding.Left + this.monoInd, r.Y, c);
		// -1 draws only the orange marker. 0 also redraws the bars that depend on brightness and
		// sends setColor. 1 also draws the blue preview marker and sends the previewed colour.
		if (s >= 0)	{
			if (s > 0) {
				c = Color.Blue;
				this.TriDisp(gra, this.Padding.Left + this.paletInd, r.Y, c);
				spInd = this.paletInd;
			} else {
				spInd = this.monoInd;
			}
			this.GrayDisp(spInd, this.colorInd);
			this.ColorDisp(spInd, this.grayInd);
			this.MakePalet(spInd, this.grayInd, this.colorInd, s > 0);
		}
	}

	/// <summary>
	/// The second bar runs from the grey of the given brightness to the fully saturated colour of
	/// the given hue at that brightness, so an x position reads as saturation.
	/// </summary>
	private void GrayDisp(int mInd, int cInd) {
		Graphics gra = this.bg.Graphics;
		Rectangle rct = new Rectangle(this.Padding.Left, UColorEdit.PHGT + UColorEdit.PMGN * 2 + this.Padding.Top,
		 UColorEdit.PWID, UColorEdit.PHGT);
		// Example: mInd 255 and cInd 255 give iv = 255 and p = 6.0, which falls in the default
		// case. The bar then runs from white to (255,0,0).
		int iv = (int)((float)(mInd) / (float)(UColorEdit.PWID) * 0xff);
		float p = (float)(cInd) / (float)(UColorEdit.PWID) * 6.0f;
		int iq = (int)(p);
		int ip = (int)(((float)(p) - iq) * iv);
		Color tmpCol1 = Color.FromArgb(iv, iv, iv);
		Color tmpCol2 = new Color();
		switch (iq) {
			case 0:
				 tmpCol2 = Color.FromArgb(iv, ip, 0);
				break;
			case 1:
				 tmpCol2 = Color.FromArgb(iv - ip, iv, 0);
				break;
			case 2:
				 tmpCol2 = Color.FromArgb(0, iv, ip);
				break;
			case 3:
				 tmpCol2 = Color.FromArgb(0, iv - ip, iv);
				break;
			case 4:
				 tmpCol2 = Color.FromArgb(ip, 0, iv);
				break;
			case 5:
				 tmpCol2 = Color.FromArgb(iv, 0, iv - ip);
				break;
			default:
				 tmpCol2 = Color.FromArgb(iv, 0, 0);
				break;
		}
		Point st = new Point(rct.X - 1, 0);
		Point ed = new Point(rct.X - 1 + UColorEdit.PWID, 0);
		Drawing2D.LinearGradientBrush laBr =
		 new Drawing2D.LinearGradientBrush(st, ed, tmpCol1, tmpCol2);
		gra.FillRectangle(laBr, rct);
		laBr.Dispose();
	}
//
	private void GraySelDisp(short s) {
		// Same marker logic as MonoSelDisp. Saturation affects only the hue bar and the palette
		// colour, so only those are redrawn.
		Color c;
		int spInd;
		Graphics gra = this.bg.Graphics;
		Rectangle r = new Rectangle(this.Padding.Left - SELHGT, UColorEdit.PHGT +
		 (UColorEdit.PMGN << 1) - SELHGT + this.Padding.Top,
		 UColorEdit.PWID + (SELHGT << 1), SELHGT);
		SolidBrush sB = new SolidBrush(this.BackColor);
		gra.FillRectangle(sB, r);
		sB.Dispose();
		c = Color.Orange;
		this.TriDisp(gra, this.Padding.Left + this.grayInd, r.Y, c);
		if (s >= 0)	{
			if (s > 0) {
				c = Color.Blue;
				this.TriDisp(gra, this.Padding.Left + this.paletInd, r.Y, c);
				spInd = this.paletInd;
			} else {
				spInd = this.grayInd;
			}
			this.ColorDisp(this.monoInd, spInd);
			this.MakePalet(this.monoInd, spInd, this.colorInd, s > 0);
		}
	}

	/// <summary>
	/// The third bar is a hue ring drawn with the current brightness (iv) and the minimum channel
	/// (ig) that the saturation allows.
	/// </summary>
	private void ColorDisp(int mInd, int gInd) {
		int iv;
		int ig;
		Graphics gra = this.bg.Graphics;
		Rectangle rct = new Rectangle(this.Padding.Left,
		 UColorEdit.PMGN + ((UColorEdit.PHGT + UColorEdit.PMGN) << 1) + this.Padding.Top,
		 UColorEdit.PWID, UColorEdit.PHGT);
		iv = (int)((float)(mInd) / (float)(UColorEdit.PWID) * 0xff);
		ig = (int)((1 - (float)gInd / (float)(UColorEdit.PWID)) * iv);
//
		Drawing2D.ColorBlend cBlend = new Drawing2D.ColorBlend(7);
		// The seven stops at 0, 1/6, ... 1 are red, yellow, green, cyan, blue, magenta and red
		// again. These match the six sectors of MakePalet at their boundaries.
		for (int wi=0; wi < 7; wi += 1) {
			bool highb = (wi == 0 || wi == 1 || wi == 5 || wi == 6);
			bool midb = (wi == 1 || wi == 2 || wi == 3);
			bool lowb = (wi == 3 || wi == 4 || wi == 5);
			int lowc;
			if (lowb) {
				lowc = iv;
			} else {
				lowc = ig;
			}
			int midc;
			if (midb) {
				midc = iv;
			} else {
				midc = ig;
			}
			int highc;
			if (highb) {
				highc = iv;
			} else {
				highc = ig;
			}
			Color col = Color.FromArgb(highc, midc, lowc);
			cBlend.Colors[wi] = col;
			cBlend.Positions[wi] = wi * 1.0F/6.0F;
		}
//
		Color tmpcr2 = Color.Black;
		Color tmpcr1 = Color.White;
		Point st = new Point(rct.X - 1, 0);
		Point ed = new Point(rct.X + UColorEdit.PWID, 0);
		Drawing2D.LinearGradientBrush laBr =
		 new Drawing2D.LinearGradientBrush(st, ed, tmpcr1, tmpcr2);
		// The InterpolationColors blend replaces the white and black endpoint colours given to the
		// brush.
		laBr.InterpolationColors = cBlend;
		gra.FillRectangle(laBr, rct);
		laBr.Dispose();
	}
//
	private void ColorSelDisp(short s) {
		// Same marker logic again. Hue affects only the saturation bar and the palette colour.
		Color c;
		int spInd;
		Graphics gra = this.bg.Graphics;
		Rectangle r = new Rectangle(this.Padding.Left - SELHGT,
			PMGN + (PHGT + PMGN << 1) - SELHGT + Padding.Top, PWID + (SELHGT << 1), SELHGT);
		SolidBrush sB = new SolidBrush(this.BackColor);
		gra.FillRectangle(sB, r);
		sB.Dispose();
		c = Color.Orange;
		this.TriDisp(gra, this.Padding.Left + this.colorInd, r.Y, c);
		if (s >= 0) {
			if (s > 0) {
				c = Color.Blue;
				this.TriDisp(gra, this.Padding.Left + this.paletInd, r.Y, c);
				spInd = this.paletInd;
			} else {
				spInd = this.colorInd;
			}
			this.GrayDisp(this.monoInd, spInd);
			this.MakePalet(this.monoInd, this.grayInd, spInd, s > 0);
		}
	}

	/// <summary>
	/// Downward triangle 2*SELHGT wide whose tip touches the top edge of the bar at x.
	/// </summary>
	private void TriDisp(Graphics g, int x, int y, Color c) {
		Point[] ps = new Point[3];
		ps[0] = new Point(x - SELHGT, y);
		ps[1] = new Point(SELHGT + x, y);
		ps[2] = new Point(x, SELHGT + y);
		SolidBrush sB = new SolidBrush(c);
		g.FillPolygon(sB, ps);
		sB.Dispose();
	}

	/// <summary>
	/// Draws bold 12-point text centred in r, with its own font and format disposed after use.
	/// </summary>
	private void TextDisp(Graphics g, string text, Rectangle r) {
		Font ft = new Font(this.Font.FontFamily, 12.0f, FontStyle.Bold);
		StringFormat sF = new StringFormat();
		sF.LineAlignment = StringAlignment.Center;
		sF.Alignment = StringAlignment.Center;
		RectangleF rectf;
		rectf = r;
		g.DrawString(text, ft, Brushes.Black, rectf, sF);
		ft.Dispose();
		sF.Dispose();
	}

	/// <summary>
	/// Horizontal thick line with an arrowhead at the right end or the left end. Rectangle is a
	/// struct, so the caller's r is not changed.
	/// </summary>
	private void ArrowDisp(Graphics g, bool right, Rectangle r) {
		Pen p = new Pen(Color.Black, 5.0f);
		if (right) {
			p.EndCap = Drawing2D.LineCap.ArrowAnchor;
		} else {
			p.StartCap = Drawing2D.LineCap.ArrowAnchor;
		}
		// For a 120x40 button, the line runs from x+30 to x+90 at 30 pixels below the top.
		r.X = r.X + UColorEdit.MWID / 4;
		r.Width = r.Width - UColorEdit.MWID/2;
		r.Y = r.Y + UColorEdit.MHGT /4 * 3;
		g.DrawLine(p, r.X, r.Y, r.Right, r.Y);
		p.Dispose();
	}
	
//	RGB作成
	private void MakePalet(int mInd, int gInd, int cInd, bool send) {
		// rStr is the largest channel, scaled from the brightness position to 0..255.
		int rStr = (int)((float)mInd / (float)UColorEdit.PWID * 0xff);
		// rStr1 is the smallest channel. Saturation 0 makes it equal to rStr (grey), and
		// saturation PWID makes it 0.
		int rStr1 = (int)((1 - ((float)gInd / (float)UColorEdit.PWID)) * rStr);
		// The hue position maps to 0..6. The integer part picks one of six sectors, and the
		// fraction ramps the middle channel between rStr1 and rStr.
		float pr = (float)cInd / (float)UColorEdit.PWID * 6.0f;
		int iq = (int)pr;
		int ip = (int)( ((float)pr - iq) * (rStr - rStr1));
		Color col = new Color();
		// Example: positions 255, 255 and 255 give rStr = 255, rStr1 = 0 and pr = 6.0. That
		// reaches the default case and the colour (255,0,0).
		switch (iq) {
			case 0:
				 col = Color.FromArgb(rStr, ip + rStr1, rStr1);
				break;
			case 1:
				 col = Color.FromArgb(rStr - ip, rStr, rStr1);
				break;
			case 2:
				 col = Color.FromArgb(rStr1, rStr, ip + rStr1);
				break;
			case 3:
				 col = Color.FromArgb(rStr1, rStr - ip, rStr);
				break;
			case 4:
				 col = Color.FromArgb(ip + rStr1, rStr1, rStr);
				break;
			case 5:
				 col = Color.FromArgb(rStr, rStr1, rStr - ip);
				break;
			default:
				 col = Color.FromArgb(rStr, rStr1, rStr1);
				break;
		}
		// The bg check lets the constructor call this method without drawing.
		if (this.paletColor != col) {
			this.paletColor = col;
			if (this.bg != null) {
				this.PaletDisp(false);
			}
			if (send) {
				this.SendColor(col);
			}
		}
		// A non-preview call always sends setColor back to the selected entry, even when the
		// palette colour did not change, which undoes any preview.
		if (!(send)) {
			this.SendSetColor();
		}
	}
//	設定色表示
	private void PaletDisp(bool select) {
		// When hovered, the label depends on whether a swatch is selected. The right arrow points
		// toward the restore button's side.
		Graphics gra = this.bg.Graphics;
		Rectangle r = new Rectangle(this.Padding.Left, HEADHGT - UColorEdit.MHGT + this.Padding.Top,
		 UColorEdit.MWID, UColorEdit.MHGT);
		SolidBrush sB = new SolidBrush(this.paletColor);
		gra.FillRectangle(sB, r);
		sB.Dispose();

		if (select) {
			if (this.selInd < 0) {
				this.TextDisp(gra, "未選択", r);
			} else {
				this.TextDisp(gra, "設定", r);
				this.ArrowDisp(gra, true, r);
			}
		}
	}

	/// <summary>
	/// Label under swatch (vInd, hInd), one column pitch wide and one font line high.
	/// </summary>
	private void MTextDisp(int vInd, int hInd) {
		Rectangle r = new Rectangle(this.Padding.Left + (UColorEdit.HMGN + UColorEdit.MHNSZ) * hInd,
		 (UColorEdit.VMGN + UColorEdit.MHNSZ) * (vInd + 1) + this.Padding.Top + UColorEdit.HEADHGT + 1,
			UColorEdit.HMGN + UColorEdit.MHNSZ, this.Font.Height);
		string str = ((ColorAry)this.colorAry[vInd]).strAry[hInd];
		RectangleF rectF;
		rectF = r;
		this.bg.Graphics.DrawString(str, this.Font, Brushes.Black, rectF);
	}

//	凡例（色見本）表示
	private void MihonDisp(int vInd, int hInd, bool select) {
		// Fills the swatch with the current colour-set value for the row key and column.
		ColorAry ar = (ColorAry)this.colorAry[vInd];
		Rectangle r = new Rectangle(this.Padding.Left + (UColorEdit.HMGN + UColorEdit.MHNSZ) * hInd,
		 (UColorEdit.VMGN + UColorEdit.MHNSZ) * vInd + UColorEdit.VMGN + this.Padding.Top + UColorEdit.HEADHGT,
		 UColorEdit.MHNSZ, UColorEdit.MHNSZ);
		Graphics gra = this.bg.Graphics;
		using (SolidBrush b = new SolidBrush(((View.VColorSet)this.vcSet).GetColor((CKEY)ar.key, (short)hInd))) gra.FillRectangle(b, r);
		Color c;
		// The selected swatch stays red even while hovered, and hover shows orange only on others.
		if (this.selInd == vInd * 10 + hInd) {
			c = Color.Red;
		} else if (select) {
			c = Color.Orange;
		} else {
			c = Color.Black;
		}
		using (Pen p = new Pen(c, 2.0f)) gra.DrawRectangle(p, r);
	}

//	選択色（戻す色）表示
	private void SColDisp(bool select) {
		// Right-hand button drawn in the background colour when nothing is selected, otherwise in
		// the colour captured for the selected entry.
		Graphics gra = this.bg.Graphics;
		Rectangle r = new Rectangle(this.Padding.Left + UColorEdit.PWID - UColorEdit.MWID,
		 HEADHGT - UColorEdit.MHGT + this.Padding.Top, UColorEdit.MWID, UColorEdit.MHGT);
		// The colour to restore is taken when an entry is newly chosen, before any preview.
		if (this.selInd >= 0 && this.selInd != this.sColInd) {
			this.sColInd = this.selInd;
			this.sColor = this.GetSelColor();
			this.setColor = this.sColor;
		}
		Color c;
		if (this.selInd < 0) {
			c = this.BackColor;
		} else {
			c = this.sColor;
		}
		using (SolidBrush b = new SolidBrush(c)) gra.FillRectangle(b, r);
		gra.DrawRectangle(Pens.Black, r);
		if (select) {
			if (this.selInd < 0) {
				this.TextDisp(gra, "未選択", r);
			} else {
				this.TextDisp(gra, "戻す", r);
				this.ArrowDisp(gra, false, r);
			}
		}
	}

	/// <summary>
	/// Entry whose colour sColor holds, so the capture in SColDisp happens once per new selection.
	/// </summary>
	private int sColInd = -1;
	private Color sColor;
	private Color setColor;

	/// <summary>
	/// Reads the selected entry's current colour from the colour set.
	/// </summary>
	private Color GetSelColor() {
		ColorAry ar = (ColorAry)this.colorAry[this.selInd / 10];
		return ((View.VColorSet)this.vcSet).GetColor((CKEY)ar.key, (short)(this.selInd % 10));
	}

//	選択中の凡例に色を入れて通知
	private void PutColor(Color c) {
		// Does nothing without a selection. Otherwise it stores the colour, redraws the swatch and
		// sends an ACT/SEL message carrying the row key in item and the column in cond.
		if (this.selInd < 0) {
			return;
		}
		int i = this.selInd / 10;
		int j = this.selInd % 10;
		ColorAry ar = (ColorAry)this.colorAry[i];
		View.VColorSet cs = (View.VColorSet)this.vcSet;
		cs.SetColor((CKEY)ar.key, (short)j, c);
		this.MihonDisp(i, j, false);
		SendParam sp = (SendParam)this.sPrm;
		sp.send = SendCode.ACT;
		sp.act = ActCode.SEL;
		sp.item = ar.key;
		sp.cond = j;
		this.dSend(sp);
	}

	/// <summary>
	/// Makes the palette colour the value that later non-preview calls send again.
	/// </summary>
	private void SetPaletColor() {
		if (this.selInd < 0) {
			return;
		}
		this.setColor = this.paletColor;
		this.PutColor(this.setColor);
	}

	/// <summary>
	/// Puts back the colour captured when the entry was selected and makes it the value that later
	/// calls send again.
	/// </summary>
	private void RestoreColor() {
		if (this.selInd < 0) {
			return;
		}
		this.setColor = this.sColor;
		this.PutColor(this.setColor);
	}

	private void SendColor(Color c) {
		this.PutColor(c);
	}

	private void SendSetColor() {
		this.PutColor(this.setColor);
	}

	/// <summary>
	/// Asks the receiver of dSend to close the editor with an ACT/CLS message.
	/// </summary>
	private void Close() {
		SendParam sp = (SendParam)this.sPrm;
		sp.send = SendCode.ACT;
		sp.act = ActCode.CLS;
		this.dSend(sp);
	}
}
