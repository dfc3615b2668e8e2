/*
 * Keeps the form's two stored values and the code that reads and changes them: vSet, the settings
 * (colours, fonts, current input file), and comIn, the user's answers split into field, select,
 * check and condition stores. Around these it builds the clickable rectangles in dispAry for the
 * input, question and document screens and steps through documents. It also draws list rows and
 * acts on help-link clicks for its child controls, and renders one document page for printing.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using V;
using View;

namespace Starter {
	public partial class SForm {

		/// <summary>
		/// WinForms dialogs such as FontDialog need a single-threaded apartment; the optional first
		/// argument goes to the SForm constructor, otherwise null.
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			Application.Run(new SForm(args.Length > 0 ? args[0] : null));
		}

		//配色（ベーシック、スタイリッシュ、ポップ、ヒーリング）CKEYの分類ごとに全ての色
		private static int[][][] THEME = new int[][][] {
			new int[][] {
				new int[] { 0xDCDCDC, 0xE6E6FA, 0xF5F5F5 },
				new int[] { 0x4169E1, 0xF0F8FF, 0x2E8B57, 0xF0FFF0, 0xB8860B, 0xFFFAF0 },
				new int[] { 0xFFFFFF, 0xFFFF78, 0xADD8E6, 0xFFA500 },
				new int[] { 0xFFFFFF, 0x808080, 0xE0FFFF, 0x87CEEB, 0xD3D3D3, 0x4682B4 },
				new int[] { 0xFFFFE0, 0x808080, 0xE0FFFF, 0xDAA520, 0xD3D3D3, 0xDAA520 },
				new int[] { 0x4169E1, 0xFF0000, 0x4169E1, 0xFF0000, 0xFF8C00 } },
			new int[][] {
				new int[] { 0x2F4F4F, 0x708090, 0x696969 },
				new int[] { 0x000000, 0xC0C0C0, 0x000000, 0xD3D3D3, 0x000000, 0xDCDCDC },
				new int[] { 0xF5F5F5, 0xB0C4DE, 0x778899, 0x483D8B },
				new int[] { 0xF8F8FF, 0x2F4F4F, 0xB0C4DE, 0x2F4F4F, 0xA9A9A9, 0x2F4F4F },
				new int[] { 0xF8F8FF, 0x000000, 0xB0C4DE, 0x2F4F4F, 0xA9A9A9, 0x2F4F4F },
				new int[] { 0x2F4F4F, 0x8B0000, 0x2F4F4F, 0x8B0000, 0x483D8B } },
			new int[][] {
				new int[] { 0xFFB6C1, 0xFFFACD, 0xFFDAB9 },
				new int[] { 0xFF1493, 0xFFF0F5, 0xFF8C00, 0xFFFFE0, 0x32CD32, 0xF0FFF0 },
				new int[] { 0xFFFFFF, 0xFFFF00, 0xFF69B4, 0x00BFFF },
				new int[] { 0xFFFFF0, 0xFF1493, 0xFFFF00, 0xFF69B4, 0xFFA07A, 0xFF1493 },
				new int[] { 0xF0FFFF, 0x00BFFF, 0xFFFF00, 0x00BFFF, 0x87CEFA, 0x00BFFF },
				new int[] { 0xFF1493, 0x00BFFF, 0xFF1493, 0x00BFFF, 0xFF4500 } },
			new int[][] {
				new int[] { 0xC1DCC1, 0xF5FFFA, 0xE0EEE0 },
				new int[] { 0x6B8E23, 0xF0FFF0, 0x5F9EA0, 0xF0FFFF, 0x8FBC8F, 0xFAFFF0 },
				new int[] { 0xFFFFFF, 0xE0FFE0, 0x98FB98, 0x66CDAA },
				new int[] { 0xF5FFFA, 0x2E8B57, 0xCCFFCC, 0x8FBC8F, 0xC1DCC1, 0x2E8B57 },
				new int[] { 0xFAFFF0, 0x5F9EA0, 0xCCFFCC, 0x5F9EA0, 0xC1DCC1, 0x5F9EA0 },
				new int[] { 0x2E8B57, 0xFF7F50, 0x2E8B57, 0xFF7F50, 0x6B8E23 } },
		};

		/*------------------------------------------------------
			設定ファイル
		------------------------------------------------------*/
		private void InitSetting() {
			// Any exception while opening or deserialising SETFILE falls back to default settings
			// with colour theme 0; the stream is closed either way.
			Stream st = null;
			try {
				st = new FileStream(SETFILE, FileMode.Open, FileAccess.Read, FileShare.Read);
				vSet = (ValueType)new BinaryFormatter().Deserialize(st);
			} catch (Exception) {
				VSetting vs = new VSetting(0);
				vs.vcSet = new VColorSet(0);
				// vSet must hold the new settings before UpdateColor(0), which reads its colour
				// set from vSet.
				vSet = vs;
				UpdateColor(0);
			} finally {
				if (st != null) st.Close();
			}
		}

		private Color GetSetColor(CKEY key, int i) {
			return ((VColorSet)((VSetting)vSet).vcSet).GetColor(key, (short)i);
		}

		private string GetSetStr(SK_SET key) {
			return ((VSetting)vSet).GetString((short)key);
		}

		private void SetSetStr(SK_SET key, string str) {
			VSetting vs = (VSetting)vSet;
			vs.SetString(str, (short)key);
			// VSetting is a value type, so vs is a copy and has to be stored back into vSet for
			// the change to last.
			vSet = vs;
			// Changing the input file also retitles the window as "NAME - path".
			if (key == SK_SET.INFILE) this.Text = NAME + " - " + str;
		}

		private void InitFont() {
			VSetting vs = (VSetting)vSet;
			// Font slots 0 to 3 go to the form, the fixed help pane, the floating help window and
			// the page panel.
			this.Font = vs.GetFont(0);
			uFixHL.Font = vs.GetFont(1);
			uFlowHL.Font = vs.GetFont(2);
			PLFile.Font = vs.GetFont(3);
			vSet = vs;
		}

		private void UpdateFont(int i) {
			VSetting vs = (VSetting)vSet;
			FontDialog fd = new FontDialog();
			fd.Font = vs.GetFont((short)i);
			// Cancelling the dialog leaves settings and screen untouched.
			if (fd.ShowDialog() != DialogResult.OK) return;
			vs.SetFont((short)i, fd.Font);
			vSet = vs;
			InitFont();
			// After a font change the start screen is rebuilt when it is showing, colours are
			// reapplied and the buffer is drawn again.
			if (iMode == InMode.START) InModeToStart();
			UpdateAllColor();
			bg.Render();
		}

		private void UpdateColor(int i) {
			VSetting vs = (VSetting)vSet;
			VColorSet cs = (VColorSet)vs.vcSet;
			// Row k of THEME[i] is stored as category (CKEY)k; the row lengths 3, 6, 4, 6, 6, 5
			// equal the label counts InitUCE lists.
			int[][] t = THEME[i];
			for (int k = 0; k < t.Length; ++k) {
				for (short n = 0; n < t[k].Length; ++n) {
					// Color.FromArgb(int) reads 0xRRGGBB with a zero alpha byte, so the outer call
					// forces alpha 255; 0xF8F8FF becomes opaque (248, 248, 255).
					cs.SetColor((CKEY)k, n, Color.FromArgb(255, Color.FromArgb(t[k][n])));
				}
			}
			vs.vcSet = cs;
			vSet = vs;
		}

		private void InitUCE() {
			// The editor gets the current colour set and two delegates through which it returns
			// edits and reads colours.
			UColorEdit uce = new UColorEdit(Del_CEReceive, Del_CEGet, ((VSetting)vSet).vcSet);
			uCEdit = uce;
			ArrayList ary = new ArrayList();
			// Each row names a CKEY category and labels its colour slots in slot order.
			ary.Add(new UColorEdit.ColorAry("フォーム", (int)CKEY.FORM, new string[] { "背景", "入力欄", "一覧欄" }));
			ary.Add(new UColorEdit.ColorAry("一覧", (int)CKEY.MODE, new string[] { "質問枠", "質問地", "入力枠", "入力地", "書類枠", "書類地" }));
			ary.Add(new UColorEdit.ColorAry("一覧項目", (int)CKEY.IL, new string[] { "通常", "注目", "選択", "押下" }));
			ary.Add(new UColorEdit.ColorAry("固定ヘルプ", (int)CKEY.KHL, new string[] { "背景", "枠", "リンク", "区切り", "バー", "つまみ" }));
			ary.Add(new UColorEdit.ColorAry("説明ヘルプ", (int)CKEY.FHL, new string[] { "背景", "枠", "リンク", "区切り", "バー", "つまみ" }));
			ary.Add(new UColorEdit.ColorAry("書類上", (int)CKEY.DISP, new string[] { "選択", "選択中", "チェック", "チェック中", "説明" }));
			uce.UpdateColor(ary);
			uce.Location = new Point(40, 40);
			this.Controls.Add(uce);
			// Index 0 puts the editor in front of every other child control.
			this.Controls.SetChildIndex(uce, 0);
		}

		/*------------------------------------------------------
			入力データ
		------------------------------------------------------*/
		private bool InitInput() {
			// Reads the input file named in the settings; on success the path is stored again,
			// which retitles the window; on any failure a blank input replaces comIn and false is
			// returned.
			string path = GetSetStr(SK_SET.INFILE);
			Stream st = null;
			try {
				st = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				comIn = (ValueType)new BinaryFormatter().Deserialize(st);
				SetSetStr(SK_SET.INFILE, path);
				return true;
			} catch (Exception) {
				EmptyInput();
				return false;
			} finally {
				if (st != null) st.Close();
			}
		}

		private void NewInput() {
			// When SaveInput(true) returns false nothing is reset.
			if (!SaveInput(true)) return;
			EmptyInput();
			ChangeMode(InMode.START, 0, false);
			// The lists are redrawn because with no answers the condition checks change.
			ILRedrawFromCond();
		}

		//空の入力データと既定のファイル名
		private void EmptyInput() {
			VComInput ci = new VComInput(0);
			ci.vIn = new VInInput(0);
			ci.vSel = new VSelInput(0);
			ci.vChk = new VChkInput(0);
			ci.vCnd = new VCondInput(0);
			comIn = ci;
			// The fresh input counts as unchanged until a setter reports a change.
			inDataUpdate = false;
			SetSetStr(SK_SET.INFILE, ROOT + "新規作成.in");
		}

		private string GetComIn(int id) {
			object o = ((VInInput)((VComInput)comIn).vIn).GetValue(id);
			// An unset field reads as an empty string.
			return (o == null) ? "" : o.ToString();
		}

		private bool SetComIn(int id, string text) {
			bool ch = ((VInInput)((VComInput)comIn).vIn).SetValue(id, text);
			// Only a value that actually changed marks the input as updated.
			if (ch) InDataUpdate(true);
			return ch;
		}

		private string GetSelIn(int ind) {
			object o = ((VSelInput)((VComInput)comIn).vSel).GetValue(ind);
			return (o == null) ? "" : o.ToString();
		}

		private bool SetSelIn(int ind, string text) {
			bool ch = ((VSelInput)((VComInput)comIn).vSel).SetValue(ind, text);
			if (ch) InDataUpdate(true);
			return ch;
		}

		private int GetCheckIn(IDisp disp, int fileID) {
			// Check values are keyed "fileID:dispID", e.g. check 0 on document 2 is "2:0"; an
			// unset key reads 0.
			object o = ((VChkInput)((VComInput)comIn).vChk).GetValue(fileID + ":" + disp.GetID());
			return (o == null) ? 0 : (int)o;
		}

		private void SetCheckIn(IDisp disp, int fileID) {
			// Toggles: a positive value becomes 0, anything else 1.
			int v = (GetCheckIn(disp, fileID) > 0) ? 0 : 1;
			if (((VChkInput)((VComInput)comIn).vChk).SetValue(fileID + ":" + disp.GetID(), v)) InDataUpdate(true);
		}

		private int GetFileID() {
			return ((VFileSet)sFSet).GetID();
		}

		private string GetSFileText(IK_FIL key) {
			return ((VFileSet)sFSet).GetString((short)key);
		}

		private bool GetCondCheck(object item) {
			// A missing item counts as not applicable.
			if (item == null) return false;
			return ((VCondInput)((VComInput)comIn).vCnd).Check((ICond)item);
		}

		private bool GetCondCheck(int condInd, int ans) {
			return ((VCondInput)((VComInput)comIn).vCnd).CheckCond(condInd, ans, false);
		}

		private void SetCondCheck(int condInd, int ans) {
			// Choosing the answer already set returns at once, without marking an update or
			// redrawing.
			if (GetCondCheck(condInd, ans)) return;
			((VCondInput)((VComInput)comIn).vCnd).SetCheck(condInd, ans);
			InDataUpdate(true);
			// Every display is redrawn (the selected one highlighted) and the lists refreshed, as
			// other questions and documents may now apply or not.
			foreach (IDisp d in dispAry) DispInput(d, d == sDisp);
			bg.Render();
			ILRedrawFromCond();
		}

		/*------------------------------------------------------
			画面部品
		------------------------------------------------------*/
		private void DrawNextBtn(int x, int y) {
			SizeF s = bg.Graphics.MeasureString("次へ(Alt+N)", this.Font);
			// The button is 5 px wider and 3 px taller than its text and gets ID -1.
			Rectangle r = new Rectangle(x, y, (int)s.Width + 5, (int)s.Height + 3);
			VRect vr = new VRect(r, -1, ModeType.INPUT);
			dispAry.Add(vr);
			DispNextBtn(r, false);
		}

		private void DrawInput(int id, int x, int w, int y) {
			// A negative x means the panel's left padding; the box height is always 20.
			if (x < 0) x = PLFile.Padding.Left;
			VRect vr = new VRect(new Rectangle(x, y, w, 20), id, (ModeType)Disp.INI);
			dispAry.Add(vr);
			DispComin(vr, false);
		}

		private void DrawCheck(string text, int i) {
			int x = PLFile.Padding.Left;
			// Row i sits at y = (i + 3) * 50, so answer 0 is at 150 and answer 1 at 200; the text
			// starts 34 px right of its 24 px box.
			int y = (i + 3) * 50;
			VRect vr = new VRect(new Rectangle(x, y, 24, 24), i, (ModeType)Disp.COND);
			dispAry.Add(vr);
			DispCond(vr, false);
			bg.Graphics.DrawString(text, PLFile.Font, Brushes.Black, new RectangleF(x + 34, y, PLFile.Width - x - 64, 24), lineSF);
		}

		/// <summary>
		/// Moves forward or back from the selected index until it finds a document that applies and
		/// whose picture exists; past the last document it goes to the cover, and once the loop
		/// ends on a negative index it goes to the last basic input.
		/// </summary>
		private void InModeToFile(bool next) {
			int ind = ILGetSelInd(InMode.FILE);
			while (ind >= 0) {
				if (ind >= GetItemCnt(ModeType.FILE)) {
					//表紙へ
					ChangeMode(InMode.START, 0, next);
					return;
				}
				IItem li = GetItem(ModeType.FILE, ind);
				string pth = PICFRD + li.GetString((short)IK_FIL.PATH) + EXT;
				if (GetCondCheck(li) && File.Exists(pth)) {
					sFSet = (ValueType)li;
					// Reading the bytes first means the image holds a MemoryStream rather than the
					// picture file.
					sImg = Image.FromStream(new MemoryStream(File.ReadAllBytes(pth)));
					PLFile.Size = sImg.Size;
					dispAry.Clear();
					// The explanation button is the first rectangle, at (0, 0), 70×20.
					dispAry.Add(new VRect(new Rectangle(0, 0, 70, 20), -1, (ModeType)Disp.EXPBTN));
					VComInput ci = (VComInput)comIn;
					VSelInput vs = (VSelInput)ci.vSel;
					// Switches the select store to this document, so select values are read and
					// written per document; the struct is written back through ci and comIn.
					vs.SetFile(GetFileID().ToString());
					ci.vSel = vs;
					comIn = ci;
					AllDisplay();
					FileExpDisp();
					return;
				}
				if (next) {
					ind = ind + 1;
				} else {
					ind = ind - 1;
				}
				ILSetSelectInd(ind);
				// The index is read back from the list so the loop follows the index the list
				// actually holds; a negative one ends the loop.
				ind = ILGetSelInd(InMode.FILE);
			}

			//最後の基礎入力へ
			ChangeMode(InMode.COMIN, (short)(GP_INARY.Length - 1), false);
		}

		/*------------------------------------------------------
			リスト・ヘルプリンクの受信
		------------------------------------------------------*/
		private void UILDisp(ValueType sp) {
			SendParam p = (SendParam)sp;
			// Only item drawing requests are handled.
			if (p.disp != DispCode.ITM) return;
			string str;
			bool use = true;
			if (p.mode == (short)InMode.COMIN) {
				// Basic-input rows take their text from GP_INARY; question and document rows use
				// slot 0 of their item and turn dark grey when their condition fails.
				str = GP_INARY[p.item];
			} else {
				IItem it = GetItem((p.mode == (short)InMode.COND) ? ModeType.COND : ModeType.FILE, p.item);
				str = it.GetString(0);
				use = GetCondCheck(it);
			}
			Brush b = use ? Brushes.Black : Brushes.DarkGray;
			p.g.DrawString(str, uilAry[p.mode].Font, b, p.rect, lineSF);
		}

		private void UHLAction(ValueType sp) {
			SendParam p = (SendParam)sp;
			switch (p.act) {
				case ActCode.SEL:
					Point pt = PointToClient(new Point(p.rect.Right, p.rect.Bottom));
					// Requests from a sender whose mode is above 0 get X = -1.
					if (p.mode > 0) pt.X = -1;
					UHLNew(pt, p.data.ToString());
					break;
				case ActCode.CLS:
					Control c = (Control)p.data;
					if (c == uFlowHL) {
						// The floating help window is only hidden and reused; any other help
						// window is removed and disposed later through BeginInvoke, since the
						// request comes from inside that control's own PushBtn call.
						c.Visible = false;
					} else {
						Controls.Remove(c);
						BeginInvoke(new MethodInvoker(c.Dispose));
					}
					break;
			}
		}

		/*------------------------------------------------------
			印刷の1ページ：書類の画像と入力値（強調・説明印なし）
		------------------------------------------------------*/
		private void BasePrint(Graphics g, ValueType fileSet) {
			VFileSet fs = (VFileSet)fileSet;
			string pth = PICFRD + fs.GetString((short)IK_FIL.PATH) + EXT;
			Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(pth)));
			//ページは倍の解像度の画像に描いてから印刷する（Monoの印刷では枠に入れた文字が切り落とされる）
			Bitmap page = new Bitmap(img.Width * 2, img.Height * 2);
			Graphics pg = Graphics.FromImage(page);
			// Drawing at scale 2 keeps every rectangle in picture pixels while the result has
			// twice the resolution.
			pg.ScaleTransform(2f, 2f);
			pg.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));

			// Text fields print the basic input their display ID names.
			foreach (IDisp d in fs.dispAry[(int)Disp.TXT]) {
				DispString(pg, !String.IsNullOrEmpty(d.GetString(0)), GetComIn(d.GetID()), d.GetRect(), Color.Black);
			}
			VSelInput vs = (VSelInput)((VComInput)comIn).vSel;
			vs.SetFile(fs.GetID().ToString());
			ArrayList sl = fs.dispAry[(int)Disp.SLC];
			// Select values are matched by position in the document's select list, after SetFile
			// picks this document's store.
			for (int i = 0; i < sl.Count; ++i) {
				IDisp d = (IDisp)sl[i];
				object o = vs.GetValue(i);
				if (o != null) DispString(pg, !String.IsNullOrEmpty(d.GetString(0)), o.ToString(), d.GetRect(), Color.Black);
			}
			Pen p = new Pen(Color.Black, 2f);
			foreach (IDisp d in fs.dispAry[(int)Disp.CHK]) {
				// Unchecked boxes print nothing; a flagged box gets a tick through its left
				// middle, a third along the bottom and its top right, e.g. (150, 370, 20, 20)
				// gives (150, 380), (156, 390), (170, 370); an unflagged one gets a circle.
				if (GetCheckIn(d, fs.GetID()) <= 0) continue;
				Rectangle r = d.GetRect();
				if (!String.IsNullOrEmpty(d.GetString(0))) {
					pg.DrawLines(p, new Point[] { new Point(r.X, r.Y + r.Height / 2), new Point(r.X + r.Width / 3, r.Bottom), new Point(r.Right, r.Y) });
				} else {
					pg.DrawEllipse(p, r);
				}
			}
			pg.Dispose();
			// The doubled page is drawn back at picture size.
			g.DrawImage(page, new Rectangle(0, 0, img.Width, img.Height));
			page.Dispose();
		}
	}
}
