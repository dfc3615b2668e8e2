/*
 * Lays out the help text, draws it and reports clicks. UpdateLinkRect breaks the body into lines
 * for the current width and font, filling rtAry with line and separator entries and vrAry with one
 * entry per found link word. HelpAllDisp draws from rtAry and vrAry with the scroll offset, and
 * PushBtn turns a vrAry index into a message to the owner. Both arrays hold pixel positions, so
 * the layout has to be rebuilt after the text, font or width changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

// ヘルプリンク（レイアウト・描画・リンク送信）
public partial class UHelpLink {
	/// <summary>
	/// Colours come from the owner through dGet, asking for the table entry of this window's mode
	/// and the given key.
	/// </summary>
	internal Color GetSetColor(CK_HL key) {
		GetParam gp = (GetParam)gPrm;
		gp.get = GetCode.TB;
		gp.mode = GetMode();
		gp.cond = (int)key;
		return (Color)dGet(gp);
	}
	protected override void OnFontChanged(EventArgs e) {
		base.OnFontChanged(e);
		// Relayout happens only once the arrays exist and only when TabStop is off.
		if(rtAry != null && !TabStop)
			UpdateLinkRect();
	}
	// タイトルと本文を幅に合わせて行に分け、リンク語の位置を求める
	protected void UpdateLinkRect() {
		if(title == null)
			title = "";
		Graphics g = bg.Graphics;
		StringFormat sf = StringFormat.GenericTypographic;
		int wid = Width - Padding.Horizontal;
		if(wid < MINWID)
			wid = MINWID;

		Font f = new Font(Font.FontFamily, Font.Size + 1f, FontStyle.Bold);
		// The header is the title's height in a bold font one point larger, at least BSIZE, plus
		// top padding and WAKU.
		headH = Math.Max((int)g.MeasureString(title, f, wid - BSIZE).Height, BSIZE) + Padding.Top + WAKU;
		f.Dispose();

		GetParam gp = (GetParam)gPrm;
		gp.get = GetCode.CLB;
		List<string> keys = new List<string>();
		// The link words come from the owner and are sorted longest first.
		foreach(object k in (ICollection)dGet(gp))
			keys.Add(k.ToString());
		// Longer words first, so in "簡易課税制度" the word "簡易課税" takes positions 0–3 and a later "課税"
		// at 2 is refused as overlapping.
		keys.Sort((a, b) => b.Length - a.Length);

		rtAry.Clear();
		vrAry.Clear();
		int lineH = Font.Height;
		int y = HBDWID + headH;
		// Sections are split at EXPSP[0] after line breaks are made "\n"; between sections a
		// separator entry SPBDWID*2 high is added.
		string[] secAry = Text.Replace("\r\n", "\n").Split(
			new string[] {EXPSP[0].Replace("\r\n", "\n")}, StringSplitOptions.None);
		for(int s = 0; s < secAry.Length; s++){
			if(s > 0){
				VRText sp = new VRText();
				sp.disp = DISP.PT;
				sp.text = "";
				sp.hgt = SPBDWID*2;
				rtAry.Add(sp);
				y += sp.hgt;
			}
			foreach(string para in secAry[s].Split('\n')){
				// リンク語の出現箇所（長い語を優先し、重なりは除く）
				List<int[]> occ = new List<int[]>();
				foreach(string k in keys){
					if(k.Length == 0)
						continue;
					int i = para.IndexOf(k, StringComparison.Ordinal);
					while(i >= 0){
						bool free = true;
						foreach(int[] o in occ)
							if(i < o[0] + o[1] && o[0] < i + k.Length)
								free = false;
						if(free)
							occ.Add(new int[] {i, k.Length, 0});
						// The search resumes after the found word, so every occurrence of a word
						// becomes its own link.
						i = para.IndexOf(k, i + k.Length, StringComparison.Ordinal);
					}
				}
				occ.Sort((a, b) => a[0] - b[0]);
				List<RectangleF>[] rects = new List<RectangleF>[occ.Count];
				List<string>[] texts = new List<string>[occ.Count];

				// 行送り
				int ls = 0;
				do{
					int le = ls;
					// Characters are added while the line fits wid; the first always goes in, so
					// even a too-narrow width moves on, and an empty paragraph still yields one
					// empty line of full height.
					while(le < para.Length &&
						(le == ls || g.MeasureString(para.Substring(ls, le + 1 - ls), Font, PointF.Empty, sf).Width <= wid))
						le++;
					VRText rt = new VRText();
					rt.disp = DISP.NML;
					rt.text = para.Substring(ls, le - ls);
					rt.hgt = lineH;
					rtAry.Add(rt);
					// A link is cut to the part on this line; a word broken across lines gets one
					// rectangle and text piece per line.
					for(int n = 0; n < occ.Count; n++){
						int a = Math.Max(occ[n][0], ls);
						int b = Math.Min(occ[n][0] + occ[n][1], le);
						if(a >= b)
							continue;
						string piece = para.Substring(a, b - a);
						float x = Padding.Left + g.MeasureString(para.Substring(ls, a - ls), Font, PointF.Empty, sf).Width;
						if(rects[n] == null){
							rects[n] = new List<RectangleF>();
							texts[n] = new List<string>();
						}
						rects[n].Add(new RectangleF(x, y, g.MeasureString(piece, Font).Width, lineH));
						texts[n].Add(piece);
					}
					y += lineH;
					ls = le;
				}while(ls < para.Length);

				for(int n = 0; n < occ.Count; n++){
					VRLink vr = new VRLink();
					vr.rAry = rects[n].ToArray();
					vr.tAry = texts[n].ToArray();
					vrAry.Add(vr);
				}
			}
		}
		// textH is the body height that UpdateScroll works with.
		textH = y - HBDWID - headH;
		UpdateScroll();
	}
	// 本文・区切り線・リンクの描画（スクロール位置 sTxY を反映し、本文領域で切る）
	protected void HelpAllDisp() {
		Graphics g = bg.Graphics;
		int top = HBDWID + headH;
		int bott = Height - Padding.Bottom;
		Rectangle body = new Rectangle(Padding.Left, top, Width - Padding.Horizontal, bott - top);
		if(body.Width < 1 || body.Height < 1)
			return;
		using(SolidBrush b = new SolidBrush(BackColor)) g.FillRectangle(b, body);
		g.SetClip(body);

		int y = top - sTxY;
		foreach(VRText rt in rtAry){
			// Only entries overlapping the visible body are drawn; y starts sTxY above the top.
			if(y + rt.hgt >= top && y <= bott){
				if(rt.disp == DISP.PT){
					using(Pen p = new Pen(GetSetColor(CK_HL.SPL), 2f))
						g.DrawLine(p, Padding.Left, y + rt.hgt/2, Width - Padding.Right, y + rt.hgt/2);
				}else{
					g.DrawString(rt.text, Font, Brushes.Black, Padding.Left, y);
				}
			}
			y += rt.hgt;
		}
		for(int i = 0; i < vrAry.Count; i++)
			HLRectDisp(i, i == mmInd);
		g.ResetClip();
	}
	// リンク語（ind >= 0）は SEL、閉じるボタンは CLS を送る
	protected void PushBtn(int ind) {
		SendParam sp = (SendParam)sPrm;
		sp.send = SendCode.ACT;
		sp.item = ind;
		sp.mode = GetMode();
		if(ind < 0){
			sp.act = ActCode.CLS;
			sp.data = this;
		}else{
			VRLink vr = (VRLink)vrAry[ind];
			// The first rectangle is sent, shifted by the scroll and turned into screen
			// coordinates, with the joined pieces, so a word split over lines comes back whole.
			RectangleF r = vr.rAry[0];
			sp.act = ActCode.SEL;
			sp.data = String.Concat(vr.tAry);
			sp.rect = RectangleToScreen(new Rectangle((int)r.X, (int)r.Y - sTxY, (int)r.Width, (int)r.Height));
		}
		dSend(sp);
	}
}
