/*
 * Main window of a form-filling application that leads the user through four stages held in iMode:
 * a cover page (START), yes/no style questions (COND), basic input pages (COMIN) and per-document
 * pages (FILE). Every stage switch goes through ChangeMode, which commits any open dropdown,
 * resizes the panels, then calls the stage's InModeTo* method. Those methods draw into the
 * off-screen buffer bg, and the buffer is copied to PLFile by Render and Paint. Mouse handlers
 * hit-test dispAry and the sFSet element lists, and keep the hovered elements in sDisp and expDisp
 * so that only changed elements are redrawn. Data comes from binary-serialized files: comSet is
 * read at startup, comIn is opened and saved through dialogs, and vSet is written on close, while
 * printMode, printInd and printTop carry state across PrintPage callbacks.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using V;
using View;

namespace Starter {
	public partial class SForm : Form {

		//システムファイル付属で含まれている引数（処理中に不変）
		private static string[] SPARY = new string[] { "\r\n" };

		//処理中に不変
		private static int FL_PENW = 2;
		/// <summary>
		/// Row height passed with FL_BDH to each UItemList's SetRegion in InitUIL.
		/// </summary>
		private static int FL_ITEMH = 18;
		/// <summary>
		/// Uniform padding applied to each of the three item lists.
		/// </summary>
		private static int FL_PAD = 5;
		private static int FL_BDH = 10;
		private static int FL_ARW = 10;
		/// <summary>
		/// Titles of the basic input pages, indexed by the COMIN selection. Its length is the COMIN
		/// page count: InitUIL uses it as the list size, and InModeToComin moves on to FILE once
		/// the index reaches it.
		/// </summary>
		private static string[] GP_INARY = new string[] { "提出", "法人", "資本金", "所在地", "代表者" };
		/// <summary>
		/// Program title drawn on the cover page and shown in the version box.
		/// </summary>
		private static string NAME = "対税理士革命";
		/// <summary>
		/// Startup folder ending in a separator, so file names can be appended directly to form
		/// paths.
		/// </summary>
		private static string ROOT = (Application.StartupPath+Path.DirectorySeparatorChar);

		//自プログラムファイル付属で含まれている引数（処理中に不変）
		private static string DATAFRD = ROOT + "data" + Path.DirectorySeparatorChar;
		/// <summary>
		/// Folder of document images. Printing builds PICFRD + item PATH + EXT and skips any item
		/// whose image file is absent.
		/// </summary>
		private static string PICFRD = ROOT + "pic" + Path.DirectorySeparatorChar;
		/// <summary>
		/// Definition data deserialized into comSet by InitData.
		/// </summary>
		private static string COMSET = DATAFRD + "data.bin";
		/// <summary>
		/// Target of SaveSetting, which overwrites it with vSet on close.
		/// </summary>
		private static string SETFILE = DATAFRD + "setting.ini";
		/// <summary>
		/// Image extension appended to an item's PATH when printing.
		/// </summary>
		private static string EXT = ".jpg";

		//モード建て
		private enum InMode { COND, COMIN, FILE, MAX, NN, START = -1 }

		//VComSetクラス
		private ValueType comSet;

		//VCominクラス
		private ValueType comIn;

		//VSettingクラス
		private ValueType vSet;

		//VFileSetクラス
		private ValueType sFSet;

		//処理中に定まる引数

		//使用条件のモード
		private InMode iMode;

		//現在、マウスがかかっているDISPクラスのインスタンス
		private IDisp sDisp;

		//現在、マウスが通過したExpBtnクラスのインスタンス
		private IDisp expDisp;

		//使用書類画面
		private Image sImg;

		//背景用BufferdGraphicsクラス
		private BufferedGraphics bg;

		//文字の中央揃えを設定したStringFormatインスタンスを作る
		private StringFormat dispSF;

		//文字位置の横揃えをやめたStringFormatインスタンスを作る
		private StringFormat lineSF;

		//現在画面上にあるIDispインターフェイスをまとめておくリストを作る
		private ArrayList dispAry;

		//進捗・作成済み書類リスト、基礎入力欄のUControlインターフェイスの配列
		private UControl[] uilAry;

		//フロート型ヘルプリンクのUControlインターフェイス
		private UControl uFlowHL;

		//固定ヘルプリンクのUControlインターフェイス
		private UControl uFixHL;

		//色変更のUControlインターフェイス
		private UControl uCEdit;

		//ドロップダウンのインスタンス
		private UCBox CBInput;

		//印刷に使うプロパティ・メソッド

		//印刷エリア
		private int printMode;

		//印刷可能アイテム数
		private int printInd;

		//部単位印刷で各部の最初に印刷するアイテム
		private int printTop;

		//入力項目への書き込みの可否
		private bool inDataUpdate;

		//プリンター設定（印刷途中に不変）
		private PrinterSettings pSet;

		/// <summary>
		/// Drawing surface for every stage. It is painted only by copying the bg buffer, and it
		/// sits inside the scrolling PLInput, so it can be larger than the visible area.
		/// </summary>
		private Panel PLFile;
		private ToolStrip TSForm;
		private Panel PLInput;
		private TableLayoutPanel TLPForm;
		private ToolStrip TSInput;
		private Panel PLItemList;
		private StatusStrip SSForm;
		private Panel PLForm;
		private ToolStripStatusLabel TSSLForm;
		/// <summary>
		/// Thin vertical bar shown while a table column border is dragged. Its TabIndex records
		/// which border is being dragged: 0 is the border after column 0, 1 the border after column
		/// 1.
		/// </summary>
		private Panel PLMove;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// If InitializeComponent or DoStart throws, the finally block disposes the base form
		/// before the exception leaves, so a half-built window releases its handles.
		/// </summary>
		public SForm(string arg) {
			bool success = false;
			try {
				InitializeComponent();
				DoStart(arg);
				success = true;
			} finally {
				if (!success) base.Dispose(true);
			}
		}

		/// <summary>
		/// Called from Dispose(true) to release designer-owned components.
		/// </summary>
		private void DisposeComponents() {
			if (components != null) components.Dispose();
		}

		/// <summary>
		/// Designer layout. TLPForm has three columns (item lists, input panel, and a percent
		/// column that InitUHL fills with the fixed help link) and two rows (a 20-pixel toolbar row
		/// and the rest). PLItemList spans both rows.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SForm));
			this.PLFile = new Panel();
			this.PLInput = new Panel();
			this.TSForm = new ToolStrip();
			this.TLPForm = new TableLayoutPanel();
			this.TSInput = new ToolStrip();
			this.PLItemList = new Panel();
			this.SSForm = new StatusStrip();
			this.TSSLForm = new ToolStripStatusLabel();
			this.PLForm = new Panel();
			this.PLMove = new Panel();
			this.PLInput.SuspendLayout();
			this.TLPForm.SuspendLayout();
			this.SSForm.SuspendLayout();
			this.PLForm.SuspendLayout();
			this.SuspendLayout();
			// 
			// PLFile
			// 
			this.PLFile.BackColor = Color.White;
			this.PLFile.Location = new Point(0, 0);
			this.PLFile.Name = "PLFile";
			this.PLFile.Size = new Size(351, 229);
			this.PLFile.TabIndex = 2;
			this.PLFile.MouseLeave += new EventHandler(this.PLFile_MouseLeave);
			this.PLFile.MouseDown += new MouseEventHandler(this.PLFile_MouseDown);
			this.PLFile.MouseMove += new MouseEventHandler(this.PLFile_MouseMove);
			this.PLFile.Resize += new EventHandler(this.PLFile_Resize);
			this.PLFile.Paint += new PaintEventHandler(this.PLFile_Paint);
			// 
			// PLInput
			// 
			this.PLInput.AutoScroll = true;
			this.PLInput.BackColor = Color.Lavender;
			this.PLInput.Controls.Add(this.PLFile);
			this.PLInput.Dock = DockStyle.Fill;
			this.PLInput.Location = new Point(248, 26);
			this.PLInput.Margin = new Padding(0);
			this.PLInput.Name = "PLInput";
			this.PLInput.Size = new Size(676, 342);
			this.PLInput.TabIndex = 4;
			// 
			// TSForm
			// 
			this.TSForm.Location = new Point(0, 0);
			this.TSForm.Name = "TSForm";
			this.TSForm.Size = new Size(1092, 25);
			this.TSForm.TabIndex = 3;
			this.TSForm.Text = "toolStrip1";
			// 
			// TLPForm
			// 
			this.TLPForm.AutoScroll = true;
			this.TLPForm.CellBorderStyle = TableLayoutPanelCellBorderStyle.InsetDouble;
			this.TLPForm.ColumnCount = 3;
			this.TLPForm.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 242F));
			this.TLPForm.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 676F));
			this.TLPForm.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.TLPForm.Controls.Add(this.PLInput, 1, 1);
			this.TLPForm.Controls.Add(this.TSInput, 1, 0);
			this.TLPForm.Controls.Add(this.PLItemList, 0, 0);
			this.TLPForm.Dock = DockStyle.Fill;
			this.TLPForm.Location = new Point(15, 15);
			this.TLPForm.Margin = new Padding(0);
			this.TLPForm.Name = "TLPForm";
			this.TLPForm.RowCount = 2;
			this.TLPForm.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.TLPForm.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.TLPForm.Size = new Size(1062, 371);
			this.TLPForm.TabIndex = 4;
			this.TLPForm.MouseLeave += new EventHandler(this.TLPForm_MouseLeave);
			this.TLPForm.MouseMove += new MouseEventHandler(this.TLPForm_MouseMove);
			this.TLPForm.MouseUp += new MouseEventHandler(this.TLPForm_MouseUp);
			// 
			// TSInput
			// 
			this.TLPForm.SetColumnSpan(this.TSInput, 2);
			this.TSInput.Dock = DockStyle.Fill;
			this.TSInput.Location = new Point(248, 3);
			this.TSInput.Name = "TSInput";
			this.TSInput.Size = new Size(811, 20);
			this.TSInput.TabIndex = 5;
			this.TSInput.Text = "toolStrip1";
			// 
			// PLItemList
			// 
			this.PLItemList.AutoScroll = true;
			this.PLItemList.Dock = DockStyle.Fill;
			this.PLItemList.Location = new Point(3, 3);
			this.PLItemList.Margin = new Padding(0);
			this.PLItemList.Name = "PLItemList";
			this.TLPForm.SetRowSpan(this.PLItemList, 2);
			this.PLItemList.Size = new Size(242, 365);
			this.PLItemList.TabIndex = 6;
			// 
			// SSForm
			// 
			this.SSForm.Items.AddRange(new ToolStripItem[] {
            this.TSSLForm});
			this.SSForm.Location = new Point(0, 426);
			this.SSForm.Name = "SSForm";
			this.SSForm.RenderMode = ToolStripRenderMode.Professional;
			this.SSForm.Size = new Size(1092, 22);
			this.SSForm.TabIndex = 6;
			this.SSForm.Text = "statusStrip1";
			// 
			// TSSLForm
			// 
			this.TSSLForm.Name = "TSSLForm";
			this.TSSLForm.Size = new Size(114, 17);
			this.TSSLForm.Text = "toolStripStatusLabel1";
			// 
			// PLForm
			// 
			this.PLForm.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PLForm.BackgroundImage")));
			this.PLForm.Controls.Add(this.TLPForm);
			this.PLForm.Dock = DockStyle.Fill;
			this.PLForm.Location = new Point(0, 25);
			this.PLForm.Name = "PLForm";
			this.PLForm.Padding = new Padding(15);
			this.PLForm.Size = new Size(1092, 401);
			this.PLForm.TabIndex = 7;
			// 
			// PLMove
			// 
			this.PLMove.BackColor = Color.FromArgb(255, 255, 128);
			this.PLMove.Location = new Point(659, 0);
			this.PLMove.Name = "PLMove";
			this.PLMove.Size = new Size(3, 1500);
			this.PLMove.TabIndex = 5;
			this.PLMove.Visible = false;
			// 
			// SForm
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.Gainsboro;
			this.ClientSize = new Size(1092, 448);
			this.Controls.Add(this.PLMove);
			this.Controls.Add(this.PLForm);
			this.Controls.Add(this.SSForm);
			this.Controls.Add(this.TSForm);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Location = new Point(600, 0);
			this.Name = "SForm";
			this.WindowState = FormWindowState.Maximized;
			this.DragDrop += new DragEventHandler(this.SForm_DragDrop);
			this.FormClosing += new FormClosingEventHandler(this.SForm_FormClosing);
			this.DragEnter += new DragEventHandler(this.SForm_DragEnter);
			this.KeyDown += new KeyEventHandler(this.SForm_KeyDown);
			this.PLInput.ResumeLayout(false);
			this.TLPForm.ResumeLayout(false);
			this.TLPForm.PerformLayout();
			this.SSForm.ResumeLayout(false);
			this.SSForm.PerformLayout();
			this.PLForm.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/*------------------------------------------------------
			初期化
		------------------------------------------------------*/
		private void DoStart(string arg) {
			// A null argument leaves the designer caption in place.
			if (arg != null) this.Text = arg;
			Initialize();
		}

		/// <summary>
		/// Order matters here. CBInput must exist before InitUHL hooks its MouseWheel, uFlowHL must
		/// exist before ChangeMode calls UpdateUniqTSB, and InitSetting runs before any GetSetColor
		/// call.
		/// </summary>
		private void Initialize() {
			// Left padding 30 is the x where labels and inputs start. Top padding 120 is the y
			// where AllDispComin begins its fields, below the title box that DrawTitle places at y
			// 30.
			Padding pl = new Padding(30, 120, 0, 0);
			PLFile.Padding = pl;

			//StringFormatの初期化
			dispSF = new StringFormat();
			// Only vertical centring is set; horizontal alignment stays at the StringFormat
			// default (near).
			dispSF.LineAlignment = StringAlignment.Center;
			// NoWrap keeps the value in an input box on one line.
			lineSF = new StringFormat(StringFormatFlags.NoWrap);
			lineSF.LineAlignment = StringAlignment.Center;

			//各リストのインスタンス
			dispAry = new ArrayList();
			// One shared dropdown edits every field. It is moved over the element being edited,
			// and its Tag holds that IDisp, or null when no edit is open.
			CBInput = new UCBox();
			PLFile.Controls.Add(CBInput);

			//設定ファイルの読み込み
			InitSetting();

			// When Tag is non-null the data, toolbars, lists and help links are not built, and
			// SForm_FormClosing likewise skips saving.
			if (this.Tag == null) {
				//書類データの読み込みと各部の初期化
				InitData();

				/* 独自の初期化 */
				//ツールストリップの追加
				InitTSB();

				//ダイアログ等一つきりのインスタンスにしたい機能についてのツールストリップの追加
				InitUniqTSB();

				//基礎入力欄と書類名欄の初期化
				InitUIL();

				//ヘルプリンク欄の初期化
				InitUHL();

				//使用フォントの設定
				InitFont();

				//モード状況の初期化
				iMode = InMode.NN;					//現在のiModeを無の状態にし、

				//色データで初期化
				Color dcr = GetSetColor(CKEY.FORM, (int)CK_FORM.BACK);
				// Form, list-panel and input-panel backgrounds come from the saved colour
				// settings.
				this.BackColor = dcr;
				Color lcr = GetSetColor(CKEY.FORM, (int)CK_FORM.PLIL);
				PLItemList.BackColor = lcr;
				Color scr = GetSetColor(CKEY.FORM, (int)CK_FORM.PLIN);
				PLInput.BackColor = scr;
				// The drag bar is fixed gray, replacing the designer's yellow.
				Color pvcr = Color.Gray;
				PLMove.BackColor = pvcr;

				//iModeをstartに変更するにあたって必要な処理を全て行う。
				if (!InitInput()) {
					ChangeMode(InMode.START, 0, true);
				} else {
					ChangeMode(InMode.FILE, 0, true);
				}
				// Focus on PLInput lets key handling start without clicking.
				PLInput.Focus();
			}
		}

		/*------------------------------------------------------
			終了
		------------------------------------------------------*/
		private void SForm_FormClosing(object sender, FormClosingEventArgs e) {
			// Settings are written only when closing actually proceeds. Choosing Cancel in
			// SaveInput's prompt returns false, which keeps the form open.
			if (base.Tag != null) return;

			if (!SaveInput(true)) {
				e.Cancel = true;
			} else {
				SaveSetting();
			}
		}

		/*------------------------------------------------------
			トップにファイル用のドロップメニューを用意
		------------------------------------------------------*/
		private void SForm_DragEnter(object sender, DragEventArgs e) {
			// "FileNameW" is the shell's Unicode file-name drop format. Only such drops get the
			// Copy effect; anything else is refused.
			if (e.Data.GetDataPresent("FileNameW")) {
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void SForm_DragDrop(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent("FileNameW")) {
				object data = e.Data.GetData("FileNameW");
				// The format's data is an array of names; only the first dropped file is opened.
				UpdateInput(((object[])data)[0].ToString());
			}
		}

		/*------------------------------------------------------
			TableLayoutPanelの列の大きさを調整するマウスメソッド
		------------------------------------------------------*/
		private void TLPForm_MouseMove(object sender, MouseEventArgs e) {
			// Without a button pressed, the cursor becomes SizeWE only in narrow bands just right
			// of each column border. Example with widths 242 and 676: x below 243 gives default,
			// 243 to 248 gives resize for border 0 (TabIndex 0), 249 to 920 gives default, 921 to
			// 926 gives resize for border 1, and beyond that default. With the left button held
			// and the resize cursor set, the bar follows the mouse, shifted by PLForm's padding
			// because TLPForm sits inside it.
			int x, wid;

			if (e.Button == MouseButtons.Left) {
				if (this.Cursor == Cursors.SizeWE) {
					PLMove.Location = new Point(e.X + PLForm.Padding.Left - 2, PLMove.Location.Y);
					PLMove.Visible = true;
				}
			} else {
				x = e.X;
				wid = (int)TLPForm.ColumnStyles[0].Width;
				if (x < wid + 1) {
					this.Cursor = Cursors.Default;
				} else {
					wid += 2;
					if (x < wid + 5) {
						this.Cursor = Cursors.SizeWE;
						PLMove.TabIndex = 0;
					} else {
						wid += (int)TLPForm.ColumnStyles[1].Width;
						if (x < wid + 1) {
							this.Cursor = Cursors.Default;
						} else if (x < wid + 7) {
							this.Cursor = Cursors.SizeWE;
							PLMove.TabIndex = 1;
						} else {
							this.Cursor = Cursors.Default;
						}
					}
				}
			}
		}

		/// <summary>
		/// Leaving the table abandons any drag in progress.
		/// </summary>
		private void TLPForm_MouseLeave(object sender, EventArgs eArgs) {
			this.Cursor = Cursors.Default;
			PLMove.Visible = false;
		}

		/// <summary>
		/// A width is applied only if the bar became visible, meaning a drag actually happened.
		/// Column 1's width is measured from column 0's right edge: with column 0 at 242, releasing
		/// at x 800 gives 800 - 4 - 242 = 554.
		/// </summary>
		private void TLPForm_MouseUp(object sender, MouseEventArgs e) {
			if (PLMove.Visible) {
				if (PLMove.TabIndex == 0) {
					TLPSetWid(0, e.X - 2);
				} else {
					TLPSetWid(1, e.X - 4 - (int)TLPForm.ColumnStyles[0].Width);
				}
			}

			this.Cursor = Cursors.Default;
			PLMove.Visible = false;
		}

		/// <summary>
		/// Both columns are kept at least 40 wide, and together at most TLPForm.Width - 40, leaving
		/// room for the help column. With a table width of 1062 (tx 1022): setting column 0 to 500
		/// while column 1 is 676 exceeds 1022, so column 1 shrinks to 522. Setting column 1 to 900
		/// while column 0 is 242 is cut to 780.
		/// </summary>
		private void TLPSetWid(short clmInd, int wid) {
			int tx;
			int rw;

			tx = TLPForm.Width - 40;
			if (clmInd == 0) {
				if (wid < 40) wid = 40;
				if ((int)TLPForm.ColumnStyles[1].Width + wid > tx) {
					rw = tx - 40;
					if (wid > rw) wid = rw;
					TLPForm.ColumnStyles[1].Width = tx - wid;
				}
				TLPForm.ColumnStyles[0].Width = wid;
			} else {
				if (wid < 40) wid = 40;
				rw = (int)TLPForm.ColumnStyles[0].Width;
				if (rw + wid > tx) wid = tx-rw;
				TLPForm.ColumnStyles[1].Width = wid;
			}
		}

		/*------------------------------------------------------
			ボタンストリップの作成と初期化
		------------------------------------------------------*/
		private void InitTSB() {
			// Each inner array gives a button caption followed by its menu entries; "SP" becomes a
			// separator. Separators still take an index in DropDownItems, and TSBMIClick's case
			// numbers rely on that.
			string[][] ary = new string[][] {
				new string[] { "ファイル(&F)", "新規作成 Ctrl+&N", "開く Ctrl+&O ", "SP", 
					"保存 Ctrl+&S", "名前をつけて保存 Ctrl+Shift+S", "SP", "終了(&E) Esc" },
				new string[] { "表示設定(&D)", "基本フォント(&B)", "リンクフォント(&L)", "説明フォント(&E)", 
					"ファイル上フォント(&N)", "SP", "色変更(&C)", "SP", "ベーシック(&M)", "スタイリッシュ(&S)", "ポップ(&C)", "ヒーリング(&I)" },
				new string[] { "印刷(&P)", "使用書類全印刷(&A)", "使用書類全印刷プレビュー(&V)" },
				new string[] { "ヘルプ(&H)", "マニュアル F1", "SP", "はじめに(&S)", "バージョン情報(&V)" },
			};
			ToolStripDropDownButton TSMI;
			int n, j, i;
			string[] T;

			j = ary.Length;
			for (n = 0; n < j; ++n) {
				T = ary[n];
				i = T.Length;
				// An array with only a caption and no entries produces no button.
				if (i >= 2) {
					TSMI = new ToolStripDropDownButton(T[0]);
					for (int m = 1; m < i; ++m) {
						string ch = T[m];
						if (ch == "SP") {
							TSMI.DropDownItems.Add(new ToolStripSeparator());
						} else {
							TSMI.DropDownItems.Add(new ToolStripMenuItem(ch));
						}
					}
					// One handler serves every menu; it identifies the source by the button's
					// position in TSForm.
					TSMI.DropDownItemClicked += new ToolStripItemClickedEventHandler(TSBMIClick);
					TSForm.Items.Add(TSMI);
				}
			}
		}

		//ダイアログ等、一つのフォームで一つのインスタンスにして置きたい機能についてのツールストリップの作成と初期化
		private void InitUniqTSB() {
			// Adds the cover, previous and next buttons at TSInput indices 0 to 2. TSBUniqClick
			// dispatches on these positions, and UpdateUniqTSB appends FILE-only buttons after
			// them.
			ToolStripButton TSB;
			string[] ary = new string[] { "表紙へ(&O)", "前へ(&B)", "次へ(&N)" };

			foreach (string t in ary) {
				TSB = new ToolStripButton(t);
				TSB.Click += new EventHandler(TSBUniqClick);
				TSInput.Items.Add(TSB);
			}
		}

		//UniqTSBの更新
		private void UpdateUniqTSB() {
			// Buttons from index 3 on belong to FILE mode only. They are created the first time
			// FILE mode is entered (when exactly three buttons exist), and afterwards only shown
			// or hidden.
			int m = 3;
			int n = TSInput.Items.Count;
			if (iMode != InMode.FILE) {
				for (; m < n; ++m) {
					TSInput.Items[m].Visible = false;
				}
			} else {
				if (m == n) {
					ToolStripButton TSC;
					string[] ary = new string[] { "書類上説明表示(&E)", "選択書類印刷 Ctrl+P", "選択書類印刷プレビュー(&V)" };

					foreach (string p in ary) {
						TSC = new ToolStripButton();
						TSC.Text = p;
						if (p == ary[0]) {
							// The first extra button is checked while floating explanations are
							// on. uFlowHL.UseWaitCursor serves as the flag, with false meaning on.
							TSC.Checked = !uFlowHL.UseWaitCursor;
						}
						TSC.Click += new EventHandler(TSBUniqClick);
						TSInput.Items.Add(TSC);
					}
					n = TSInput.Items.Count;
				}
				for (; m < n; ++m) {
					TSInput.Items[m].Visible = true;
				}
			}
		}

		//UniqTSBのイベント
		private void TSBUniqClick(object sender, EventArgs e) {
			// Index 0 goes to the cover; 1 steps back with next false, so skipped questions are
			// searched backwards; 2 steps forward. Higher indices are the FILE-only buttons.
			short ind = (short)TSInput.Items.IndexOf((ToolStripButton)sender);
			switch (ind) {
				case 0:
					ChangeMode(InMode.START, 0, false);
					break;
				case 1:
					ChangeMode(iMode, (short)(ILGetSelInd(iMode)-1), false);
					break;
				case 2:
					ChangeMode(iMode, (short)(ILGetSelInd(iMode)+1), true);
					break;
				default:
					switch (iMode) {
						case InMode.FILE:
							TSBClickFile(ind);
							break;
						default:
							break;
					}
					break;
			}
		}

		//TSB上のボタンのドロップダウンアイテムの処理
		private void TSBMIClick(object sender, ToolStripItemClickedEventArgs e) {
			// i counts separators too, so the case numbers below jump over separator positions.
			int j = TSForm.Items.IndexOf((ToolStripDropDownButton)sender);
			int i = ((ToolStripDropDownButton)sender).DropDownItems.IndexOf(e.ClickedItem);
			switch (j) {
				case 0:				//ファイル
					switch (i) {
						case 0:		//新規作成
							NewInput();
							break;
						case 1:     //OPEN
							OpenInput();
							break;
						case 2:		//SP
							break;
						case 3:		//SAVE
							SaveInput(false);
							break;
						case 4:         //名前をつけて保存
							SaveNameInput();
							break;
						case 5:		//SP
							break;
						case 6:		//終了
							Close();
							break;
					}
					break;
				case 1:             //表示設定
					switch (i) {
						case 0:     //基本フォント
						case 1:		//リンクフォント
						case 2:		//説明フォント
						case 3:     //ファイル上フォント
							UpdateFont(i);
							break;
						case 4:     //SP
							break;
						case 5:     //色変更
							DispUCE();
							break;
						case 6:     //SP
							break;
						case 7:		//ベーシック
						case 8:		//スタイリッシュ
						case 9:		//ポップ
						case 10:		//ヒーリング
							// Menu indices 7 to 10 map to colour presets 0 to 3, after which every
							// coloured control is refreshed.
							UpdateColor(i - 7);
							UpdateAllColor();
							break;
					}
					break;
				case 2:             //印刷
					switch (i) {
						case 0:		//すべて印刷
							PrintAll();
							break;
						case 1:		//印刷プレビュー
							PrintPreviewAll();
							break;
					}
					break;
				case 3:             //ヘルプ
					switch (i) {
						case 0:		//マニュアル
							ManualDisp();
							break;
						case 1:		//SP
							break;
						case 2:		//はじめに
							HajimeniDisp();
							break;
						case 3:     //バージョン情報
							VersionDisp();
							break;
					}
					break;
			}
		}

		//TSB上のボタンのイベント
		private void TSBClickComin(short ind) {
		}

		private void TSBClickCond(short ind) {
		}

		/// <summary>
		/// The cases match the order of the buttons UpdateUniqTSB appends: 3 toggles floating
		/// explanations, 4 prints the current document, 5 previews it.
		/// </summary>
		private void TSBClickFile(short ind) {
			switch (ind) {
				case 3:
					DispFHL();
					break;
				case 4:		//選択ファイルの印刷
					PrintFile();
					break;
				case 5:
					PrintPreview();
					break;
			}
		}

		/*------------------------------------------------------
			キー操作の簡易化
		------------------------------------------------------*/
		private void SForm_KeyDown(object sender, KeyEventArgs e) {
			// KeyPreview is on, so these shortcuts reach the form before the focused child
			// control.
			if (e.Shift && e.Control && e.KeyCode == Keys.S) {
				SaveNameInput();
				return;
			} else if (e.Modifiers == Keys.Control) {
				switch (e.KeyCode) {
					case Keys.N:
						NewInput();
						break;
					case Keys.O:
						OpenInput();
						break;
					case Keys.P:
						// With a document page loaded, Ctrl+P prints only that document; otherwise
						// it prints every applicable document.
						if (sFSet != null) {
							PrintFile();
						} else {
							PrintAll();
						}
						break;
					case Keys.S:
						SaveInput(false);
						break;
					default:
						// Other Ctrl combinations are left for the focused control.
						return;
				}
				e.SuppressKeyPress = true;
				return;
			}

			switch (e.KeyCode) {
				case Keys.Tab:
					// Tab and Shift+Tab cycle through the input fields. Enter commits the
					// dropdown. Escape calls Close, which FormClosing can still cancel.
					InputNextFocus(e.Modifiers != Keys.Shift);
					break;
				case Keys.Enter:
					InputFromCB();
					break;
				case Keys.Escape:
					Close();
					break;
				case Keys.F1:
					ManualDisp();
					break;
				default:
					return;
			}
			e.SuppressKeyPress = true;
		}

		/*------------------------------------------------------
			メニューストリップ処理時に必要なメソッド
		------------------------------------------------------*/
		//マニュアルの表示
		private void ManualDisp() {
			// The manual is opened through the shell with Process.Start, so the default program
			// for .html files shows it.
			string path = ROOT + "マニュアル.html";
			if (!File.Exists(path)) {
				MessageBox.Show("マニュアル\r\n" + path + "\r\nが見つかりませんでした。", "ファイルオープンエラー");
			} else {
				Process.Start(path);
			}
		}

		/*------------------------------------------------------
			メニューストリップ処理時に必要なメソッド
		------------------------------------------------------*/
		//はじめにの表示
		private void HajimeniDisp() {
			//はじめにの表示
			string path = ROOT + "はじめに.html";
			// Same handling as ManualDisp, for the introduction page.
			if (!File.Exists(path)) {
				MessageBox.Show("ファイル\r\n" + path + "\r\nが見つかりませんでした。", "ファイルオープンエラー");
			} else {
				Process.Start(path);
			}
		}

		//バージョン情報の表示
		private void VersionDisp() {
			MessageBox.Show(NAME + " by GARDEREN\r\n\r\nVer 1.0.1", "バージョン情報");
		}

		/*------------------------------------------------------
			マウスのイベント
		------------------------------------------------------*/
		private void PLFile_MouseMove(object sender, MouseEventArgs e) {
			// Outside FILE mode, hover is tested against dispAry. In FILE mode it is tested only
			// when a document is loaded and the left button is not held.
			if (iMode != InMode.FILE) {
				InputMMove(e.Location);
			} else if (sFSet != null && e.Button != MouseButtons.Left) {
				FileMMove(e.Location);
			}
		}

		/// <summary>
		/// The early return skips the search and the redraw while the pointer stays inside the
		/// current element. The first element containing the point wins; finding none passes null,
		/// which clears the highlight.
		/// </summary>
		private void InputMMove(Point p) {
			IDisp c = null;

			if (sDisp != null) {
				if (sDisp.GetRect().Contains(p)) return;
			}

			foreach (IDisp nm in dispAry) {
				if (nm.GetRect().Contains(p)) {
					c = nm;
					break;
				}
			}

			ChangeDispInput(c);
		}

		/// <summary>
		/// g1 is true when the hovered element changed. When explanations are on, PLFMoveExp
		/// returning -1 means a marker lost its highlight; that outline cannot be erased alone, so
		/// the whole page is redrawn. Returning 1 means a marker was newly highlighted. In every
		/// path the buffer is rendered at most once.
		/// </summary>
		private void FileMMove(Point p) {
			short g;
			bool g1 = PLFMoveDisp(p);

			if (!uFlowHL.UseWaitCursor) {
				g = PLFMoveExp(p);
				if (g < 0) {
					AllDisplay();
					return;
				}
				if (g > 0) {
					bg.Render();
					return;
				}
			}
			if (g1) bg.Render();
		}

		/// <summary>
		/// Searches dispAry first, then sFSet categories 1 and 2; explanation markers are left to
		/// PLFMoveExp. On a hit the old element is redrawn plain and the new one highlighted.
		/// Otherwise AllLeave reports whether a previous highlight was cleared.
		/// </summary>
		private bool PLFMoveDisp(Point pt) {
			short cnt;
			IEnumerator inm;
			IDisp nm;

			if (sDisp != null) {
				if (sDisp.GetRect().Contains(pt)) return false;
			}

			for (cnt = 0; cnt < 3; ++cnt) {
				if (cnt == 0) {
					inm = dispAry.GetEnumerator();
				} else {
					inm = GetFileEnm(cnt);
				}
				while (inm.MoveNext()) {
					nm = (IDisp)inm.Current;
					if (nm.GetRect().Contains(pt)) {
						DispFile(sDisp, false);
						sDisp = nm;
						DispFile(nm, true);
						return true;
					}
				}
			}

			return AllLeave();
		}

		/// <summary>
		/// Returns 0 when nothing changed, 1 when a marker was highlighted and none was before, and
		/// -1 when a previous marker was dropped, including when the pointer moves straight from
		/// one marker to another. The caller redraws the whole page for -1.
		/// </summary>
		private short PLFMoveExp(Point pt) {
			IEnumerator inm;
			IDisp nm;

			if (expDisp != null) {
				if (expDisp.GetRect().Contains(pt))	return 0;
			}

			inm = GetFileEnm((short)Disp.EFL);
			while (inm.MoveNext()) {
				nm = (IDisp)inm.Current;
				if (nm.GetRect().Contains(pt)) {
					short d = ExpLeave() ? (short)-1 : (short)1;
					expDisp = nm;
					DispFile(nm, true);
					return d;
				}
			}

			return ExpLeave() ? (short)-1 : (short)0;
		}

		//マウスイベント
		private void PLFile_MouseDown(object sender, MouseEventArgs e) {
			// Clicks in FILE mode are ignored until a document is loaded.
			if (iMode != InMode.FILE) {
				InputMDown();
			} else if (sFSet != null) {
				FileMDown();
			}
		}

		/// <summary>
		/// A negative ID marks the next button. Otherwise a COND click records the answer for the
		/// current question, and a COMIN click opens the dropdown on the field.
		/// </summary>
		private void InputMDown() {
			if (sDisp != null) {
				if (sDisp.GetID() < 0) {
					ChangeMode( iMode, (short)(ILGetSelInd(iMode)+1), true );
				} else {
					switch (iMode) {
						case InMode.COND:
							SetCondCheck(ILGetSelInd(InMode.COND), sDisp.GetID());
							break;
						case InMode.COMIN:
							OutputToCB();
							break;
					}
				}
			}
		}

		/// <summary>
		/// The open dropdown is committed first, so its text is stored before another field can
		/// open.
		/// </summary>
		private void FileMDown() {
			InputFromCB();

			if (expDisp != null) {
				// The ID is boxed to object so the key-lookup overload of GetItem is chosen rather
				// than the index overload.
				IItem exp = GetItem(ModeType.EXP, (object)expDisp.GetID());
				UHLUpdate(exp.GetString((short)IK_EXP.EXP), exp.GetString((short)IK_EXP.TL), false);
			}

			if (sDisp != null) {
				// IItem.GetType here returns the element category as a short, not the CLR type.
				switch (((IItem)sDisp).GetType()) {
					case (short)Disp.SLC:
						OutputToCB();
						break;
					case (short)Disp.CHK:
						SetCheckIn(sDisp, GetFileID());
						AllDisplay();
						break;
					case (short)Disp.EXPBTN:
						DispFHL();
						break;
				}
			}
		}

		/// <summary>
		/// Clears the hover highlight when the pointer leaves the panel.
		/// </summary>
		private void PLFile_MouseLeave(object sender, EventArgs eArgs) {
			if (sDisp != null) {
				if (iMode != InMode.FILE) {
					DispInput(sDisp, false);
				} else {
					DispFile(sDisp, false);
				}
				sDisp = null;
				bg.Render();
			}
		}

		/*------------------------------------------------------
			リサイズイベント
		------------------------------------------------------*/
		//現在のクライアントウィンドウの大きさを利用してグラフィックの大きさを調整する
		private void PLFile_Resize(object sender, EventArgs eArgs) {
			// The buffer is reallocated at the panel's new size, so buffer coordinates stay equal
			// to panel coordinates. The old buffer is disposed first.
			Rectangle rt = new Rectangle(Point.Empty, PLFile.Size);
			if (bg != null) bg.Dispose();
			bg = BufferedGraphicsManager.Current.Allocate(PLFile.CreateGraphics(), rt);
		}

		/*------------------------------------------------------
			再描画イベント
		------------------------------------------------------*/
		private void PLFile_Paint(object sender, PaintEventArgs e) {
			// All drawing happens into bg elsewhere; painting only copies it to the screen.
			bg.Render();
		}

		//ドロップダウン上における入力項目の操作

		//ドロップダウンの文字列を保存する
		private void InputFromCB() {
			// Does nothing when no edit is open. Tag and Items are cleared so the next OutputToCB
			// starts fresh, and focus returns to PLInput so form key handling resumes.
			if (CBInput.Tag != null) {
				CBInput.Visible = false;
				SaveCBInput(CBInput.Text);
				CBInput.Tag = null;
				CBInput.Items.Clear();
				bg.Render();
				PLInput.Focus();
			}
		}

		/// <summary>
		/// Opens the dropdown over sDisp. Any edit already open has its text captured in str first,
		/// because SetCBInput overwrites CBInput.Text. That text is saved after repositioning,
		/// while Tag still points to the old element.
		/// </summary>
		private void OutputToCB() {
			Rectangle rt;
			int ind;
			string str = "";
			CBInput.Visible = false;
			rt = sDisp.GetRect();

			if (CBInput.Tag != null) str = CBInput.Text;


			switch (((IItem)sDisp).GetType()) {
				case (short)Disp.SLC:
					ind = GetDispInd(sDisp);
					// When string 0 is non-empty (the same flag DispFile uses for vertical text),
					// width and height are swapped so the dropdown lies horizontally.
					if (!String.IsNullOrEmpty(sDisp.GetString(0))) {
						int wk = rt.Width;
						rt.Width = rt.Height;
						rt.Height = wk;
					}
					SetCBInput(rt, GetSelIn(ind), ind);
					// Options come from the SELECT item's text, one per CRLF-separated line, with
					// empty lines dropped.
					CBInput.Items.AddRange(GetItem(ModeType.SELECT, (object)sDisp.GetID()).GetString((short)IK_SEL.SEL).Split(SPARY, StringSplitOptions.RemoveEmptyEntries));
					break;
				case (short)Disp.INI:
					// The rectangle grows by 2 pixels on each side to cover the drawn frame.
					rt = new Rectangle(rt.X - 2, rt.Y - 2, rt.Width + 4, rt.Height + 4);
					// TabIndex stores the field's position in dispAry; InputNextFocus steps from
					// it.
					SetCBInput(rt, GetComIn(sDisp.GetID()), dispAry.IndexOf(sDisp));
					CBInput.Items.AddRange(GetCominSelect(sDisp.GetID()));
					CominExpUpdate(sDisp.GetID());
					break;
				// Other element types open nothing and leave Tag unchanged.
				default:
					return;
			}

			if (CBInput.Tag != null) SaveCBInput(str);

			CBInput.Tag = sDisp;
		}

		/// <summary>
		/// Width is at least 40. If the right edge would pass 40 pixels short of the panel's edge,
		/// the box moves left to end there. With a 600-wide panel, tx is 560; a box at x 530 and
		/// width 60 ends at 590, so x becomes 600 - 40 - 60 = 500. Items are cleared here, so
		/// callers add options afterwards.
		/// </summary>
		private void SetCBInput(Rectangle r, string text, int ind) {
			int tx;

			if (r.Width < 40) r.Width = 40;
			tx = PLFile.Width - 40;
			if (r.Right > tx) r.X = PLFile.Width + (-40 - r.Width);
			CBInput.Text = text;
			CBInput.Location = r.Location;
			CBInput.Width = r.Width;
			CBInput.Visible = true;
			CBInput.Focus();
			CBInput.TabIndex = ind;
			CBInput.Items.Clear();
		}

		/// <summary>
		/// The element is only redrawn when the setter returns true.
		/// </summary>
		private void SaveCBInput(string text) {
			IDisp disp = (IDisp)CBInput.Tag;
			switch (((IItem)disp).GetType()) {
				case (short)Disp.SLC:
					if (SetSelIn(GetDispInd(disp), text)) {
						DispFile(disp, false);
						bg.Render();
					}
					break;
				case (short)Disp.INI:
					if (SetComIn(disp.GetID(), text)) {
						DispComin(disp, false);
						bg.Render();
					}
					break;
			}
		}

		/// <summary>
		/// The last entry in dispAry is left out of the cycle, and the index wraps at both ends.
		/// With 5 entries w is 3: going forward from 3 gives 0, and going back from 0 gives 3. Only
		/// COMIN reopens the dropdown on the new field.
		/// </summary>
		private void InputNextFocus(bool next) {
			int n;
			int w = Math.Max(dispAry.Count-2, 0);
			n = CBInput.TabIndex + (next ? 1 : -1);
			if (n < 0) {
				n = w;
			} else if (n > w) {
				n = 0;
			}
			sDisp = (IDisp)dispAry[n];
			if (iMode == InMode.COMIN) OutputToCB();
		}

		//選択画面　含 初期化
		//次へボタンダウンによって引き起こされる状態までの切り替え
		private void ChangeMode(InMode mode, short ind, bool next) {
			bool s = mode != iMode;
			if (s || ILGetSelInd(mode) != ind) {
				PLFile.SuspendLayout();
				PLInput.SuspendLayout();
				TSForm.SuspendLayout();
				TLPForm.SuspendLayout();
				SuspendLayout();

				//現在のiModeをモード建てに当てはめて
				//terminal処理
				switch (iMode) {
					case InMode.COMIN:
					case InMode.FILE:
						InputFromCB();
						break;
				}

				if (s) {
					//入力欄の大きさを調整
					switch (iMode) {
						// Leaving NN or FILE restores the 600 by 750 panel and a 620-pixel input
						// column.
						case InMode.NN:
							uFlowHL.Visible = false;
							PLFile.Size = new Size(600, 750);
							TLPSetWid(1, 620);
							break;
						case InMode.FILE:
							uFlowHL.Visible = false;
							PLFile.Size = new Size(600, 750);
							TLPSetWid(1, 620);
							// Casting iMode to short indexes uilAry: COND is 0, COMIN 1, FILE 2.
							uilAry[(short)iMode].AllLeave();
							break;
						case InMode.COND:
						case InMode.COMIN:
							uilAry[(short)iMode].AllLeave();
							break;
					}


					iMode = mode;
					UpdateUniqTSB();
				}

				//preInitial
				PLInput.AutoScrollPosition = new Point(0, 0);
				// iMode is already the new mode, so the selection lands in the new stage's list.
				ILSetSelectInd(ind);
				sDisp = null;

				//initial モード
				switch (iMode) {
					case InMode.START:
						// The cover is drawn only when START is entered. When already on the
						// cover, next moves on to the first question.
						if (s) {
							InModeToStart();
						} else if (next) {
							ChangeMode(InMode.COND, 0, true);
						}
						break;
					case InMode.COND:
						InModeToCond(next);
						PLInput.Focus();
						break;
					case InMode.COMIN:
						InModeToComin();
						CBInput.Focus();
						break;
					case InMode.FILE:
						InModeToFile(next);
						// InModeToFile may switch to another stage itself, so the column is fitted
						// to the document image only if FILE is still current.
						if (s && iMode == InMode.FILE) TLPSetWid(1, sImg.Width);
						PLInput.Focus();
						break;
				}

				bg.Render();
				PLFile.ResumeLayout(false);
				PLInput.ResumeLayout(false);
				TSForm.ResumeLayout(false);
				TSForm.PerformLayout();
				TLPForm.ResumeLayout(false);
				TLPForm.PerformLayout();
				this.ResumeLayout(false);
			}
		}

		//表紙
		private void InModeToStart() {
			// Draws the cover into the buffer: a centred title box, the document table, the
			// citation table, and a next button. The fixed help panel gets the introduction text.
			dispAry.Clear();
			Graphics g = bg.Graphics;
			g.Clear(PLInput.BackColor);

			int pHw = PLFile.Width / 2;
			Font f = new Font(this.Font.FontFamily, 20f);
			SizeF wt = g.MeasureString( NAME, f );
			// The box is twice (20 + half the text width) wide, centred on the panel. With a panel
			// 600 wide and text 200 wide: wid is 120, dx 180, so the box spans 180 to 420.
			int wid = 20 + (int)(wt.Width * 0.5);
			int dx = (pHw - wid);
			Rectangle r = new Rectangle( dx, 30, wid<<1, 40 );
			GP.InOutRect(g, 5f, r, Color.FromArgb(180, 180, 180), Color.White, false);
			r.X = dx + 20;
			r.Y += 3;
			g.DrawString(NAME, f, Brushes.Black, r, dispSF);
			r.Y = r.Bottom + 20;
			r.X = 40;
			// Tables keep a 40-pixel margin on both sides; with a 600-wide panel they are 520
			// wide.
			r.Width = ((pHw - r.X) << 1);

			string[][] ary1 = new string[][]{
				new string[] { "税務署", "法人設立届出書", "株主名簿", "賃借対照表", "青色申告の承認申請書", "給与支払事務所等の開設届出書", "源泉所得税の納期の特例の承認に関する申請書兼納期の特例適用者に係る納期限の特例に関する届出書", "棚卸資産の評価方法の届出書", "減価償却資産の償却方法の届出書", "有価証券の一単位当たりの帳簿価額の算出方法の届出書", "外貨建資産等の期末換算方法等の届出書", "消費税課税事業者選択届出書", "消費税簡易課税制度選択届出書" }, 
				new string[] { "県税事務所", "事業開始等の届出書" }, 
				new string[] { "市区町村", "事業開始等の届出書" }
			};
			string[] t = new string[] { "提出先", "提出書類名" };

			// DrawTable returns the bottom y of what it drew; the next table starts 20 pixels
			// below.
			r.Y = DrawTable("届出書一覧", 100, t, ary1, r) + 20;

			t = new string[] { "略", "正式名称" };
			string[][] ary2 = new string[][] 
				{
					new string[] { "法１条①", "法人税法第1条第1項" },
					new string[] { "法令１条①", "法人税法施行令第1条第1項" },
					new string[] { "所法１条①", "所得税法第1条第1項" },
					new string[] { "措法１条①", "租税特別措置法第1条第1項" },

					new string[] { "消法1①", "消費税法第1条第1項" }
				};
			r.Width = 300;
			DrawTable("引用例", 100, t, ary2, r);
			// Rectangle is a struct, so DrawTable did not move r. The button sits 50 pixels right
			// of the 300-wide table and 50 below its top.
			DrawNextBtn( r.Right + 50, r.Y + 50 );

			UHLUpdate(
				"【届出書一覧】\r\n\r\n" +
				  "対税理士革命により作成可能な届出書を示してあります。\r\n\r\n" + 
				  "県税事務所、市町村に提出する「事業開始等の届出書」は対税理士革命独自のものです。この様式でも提出可能ですが、各都道府県税事務所・各市町村役場にはそれぞれ用意された届出書が存在します。そちらを使用したい方は、各ホームページ又はそれぞれの事務所・役場で入手可能ですので、対税理士革命で作成したものを参考に記入されると良いと思います。\r\n\r\n" +
					 "*****************\r\n" + 
				  "【引用例】\r\n\r\n" + 
				  "対税理士革命の説明に参考となる各条文番号が省略してふってあります。" +
				  "ご自身で学習したい場合の参考にして下さい。",
				  "はじめに", true
			);
		}

		/// <summary>
		/// Walks from the selected question in the chosen direction until one applies
		/// (GetCondCheck). Running past the last question goes to the first COMIN page; dropping
		/// below 0 goes to the cover. The index is read back from the list after each set, and the
		/// loop continues from the list's stored selection.
		/// </summary>
		private void InModeToCond(bool next) {
			int ind = ILGetSelInd(InMode.COND);
			while (ind >= 0) {
				if (ind >= GetItemCnt(ModeType.COND)) {
					//入力
					ChangeMode(InMode.COMIN, 0, next);
					return;
				}
				IItem li = GetItem(ModeType.COND, ind);
				if (GetCondCheck(li)) {
					AllDispCond();
					return;
				}
				if (next) {
					ind = ind + 1;
				} else {
					ind = ind - 1;
				}
				ILSetSelectInd(ind);
				ind = ILGetSelInd(InMode.COND);
			}

			//スターター
			ChangeMode(InMode.START, 0, next);
		}

		/// <summary>
		/// Index -1 (previous from the first page) returns to the last question, searching
		/// backwards. An index at or beyond the page count moves on to FILE. Otherwise the page is
		/// drawn and the dropdown opens on its first field.
		/// </summary>
		private void InModeToComin() {
			int n = ILGetSelInd(InMode.COMIN);
			if (n < 0) {
				ChangeMode(InMode.COND, (short)(GetItemCnt(ModeType.COND) - 1), false);
			} else if (n >= GP_INARY.Length) {
				ChangeMode(InMode.FILE, 0, true);
			} else {
				AllDispComin();

				sDisp = (IDisp)dispAry[0];
				OutputToCB();
			}
		}

		//カーソルイベント

		private void ChangeDispInput(IDisp disp) {
			// DispInput ignores null, so moving onto or off blank space only redraws the side that
			// has an element.
			if (sDisp != disp) {
				DispInput(sDisp, false);
				sDisp = disp;
				DispInput(disp, true);
				bg.Render();
			}
		}

		private void DispInput(IDisp disp, bool select) {
			if (disp != null) {
				if (disp.GetID() < 0) {
					DispNextBtn(disp.GetRect(), select);
				} else {
					switch (((IItem)disp).GetType()) {
						case (short)Disp.COND:
							DispCond(disp, select);
							break;
						case (short)Disp.INI:
							DispComin(disp, select);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Only r's location matters: its size is recomputed from the measured caption plus a small
		/// margin.
		/// </summary>
		private void DispNextBtn(Rectangle r, bool select) {
			Graphics g = bg.Graphics;
			Color sc;
			string str = "次へ(Alt+N)";

			SizeF snz = g.MeasureString(str, this.Font);
			r.Width = (int)snz.Width + 5;
			r.Height = (int)snz.Height + 3;
			if (select) {
				sc = Color.FromArgb(255, 255, 120);
			} else {
				sc = Color.FromArgb(200, 200, 200);
			}
			GP.InOutRect(g, 1f, r, sc, Color.White, false);
			g.DrawString(str, PLFile.Font, Brushes.Black, r, lineSF);
		}

		//ページ上部のタイトル欄の出力
		private void DrawTitle(string text, string exp, Color c) {
			Graphics g = bg.Graphics;
			Rectangle r = new Rectangle(30, 30, 300, 30);
			Pen p = new Pen(c, 3f);
			g.FillRectangle(Brushes.White, r);
			g.DrawRectangle(p, r);
			r.X += 5;
			r.Width -= 10;
			g.DrawString(text, PLFile.Font, Brushes.Black, r, dispSF);

			r.Y = r.Bottom + 10;
			r.X += 10;
			g.DrawString(exp, PLFile.Font, Brushes.Black, r.Location);
		}

		/// <summary>
		/// Draws a bold title, a two-cell grey header, then one group per row. Entries 1 onward
		/// stack in the right column, each as tall as its wrapped text plus 5. Entry 0 fills the
		/// left column over the group's full height: entries 20 and 35 high give a 55-high left
		/// cell. Returns the bottom y of the last group.
		/// </summary>
		private int DrawTable(string title, int wid1, string[] tAry, string[][] strAry, Rectangle r) {
			Graphics g = bg.Graphics;
			int index, i, y, tr;
			Pen p = new Pen(Color.Black, 1f);
			SolidBrush b = new SolidBrush(Color.Black);
			string[] ary;
			string str;
			int x, x2, wid;
			Font f1 = new Font( this.Font.FontFamily, this.Font.Size + 1, FontStyle.Bold);
			r.Height = 20;
			g.DrawString(title, f1, b, r, dispSF);
			r.Y = r.Bottom;
			wid = r.Width;
			x2 = r.X + wid1;
			Font f2 = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
			r.Width = wid1;
			r.Height = ((int)f2.Size + 10);
			tr = wid - wid1;
			for (i = 0; i < 2; ++i) {
				b.Color = Color.Gray;
				g.FillRectangle(b, r);
				g.DrawRectangle(p, r);
				b.Color = Color.Black;
				g.DrawString(tAry[i], f2, b, r, dispSF);
				r.X = x2;
				r.Width = tr;
			}
			r.Y = r.Bottom;
			x = x2 - wid1;
			for (index = 0; index < strAry.Length; ++index) {
				y = r.Y;
				r.X = x2;
				r.Width = tr;
				ary = strAry[index];
				for (int n = 1; n < ary.Length; ++n) {
					str = ary[n];
					SizeF szf = g.MeasureString(str, this.Font, r.Width);
					r.Height = (int)szf.Height + 5;
					g.DrawString(str, this.Font, b, r, dispSF);
					g.DrawLine(p, r.X, r.Bottom, r.Right, r.Bottom);
					r.Y = r.Bottom;
				}
				str = ary[0];
				int h = r.Bottom - y;
				r = new Rectangle(x, y, wid1, h - r.Height);
				g.DrawString(str, this.Font, b, r, dispSF);
				g.DrawLine(p, r.X, r.Bottom, r.Right, r.Bottom);
				r.Y = r.Bottom;
			}
			return r.Y;
		}

		//基本入力欄メソッド
		//コンボボックス処理

		//コンボボックスの表示
		private void DispComin(IDisp disp, bool select) {
			// Selected fields are highlighted yellow; the value is drawn on one line.
			Color c;
			Graphics g = bg.Graphics;
			string text = GetComIn(disp.GetID());
			Rectangle r = disp.GetRect();
			if (select) {
				c = Color.FromArgb(255, 255, 120);
			} else {
				c = Color.White;
			}
			GP.InOutRect(g, 1f, r, c, Color.White, true);
			g.DrawString(text, PLFile.Font, Brushes.Black, r, lineSF);
		}

		//全てのコンボボックスの表示
		private void AllDispComin() {
			// Clears the buffer and dispAry, then lays out the selected page top to bottom,
			// advancing y by the PageLayout gaps. The numbers passed to the Draw* helpers are
			// input IDs, the same keys GetComIn and GetCominSelect use. An index outside 0 to 4
			// draws nothing more. The title and next button come last, so the next button is the
			// last element registered.
			Graphics g = bg.Graphics;
			int y1, mode;
			Color coutl;
			string s1, s2;
			g.Clear(GetSetColor(CKEY.MODE, (int)CK_MODE.CIN_BC));
			dispAry.Clear();

			mode = ILGetSelInd(InMode.COMIN);
			y1 = PLFile.Padding.Top;
			switch (mode) {
				case 0:
					DrawText("提出年月日", y1);
					y1 += PageLayout.LabelToInput;
					DrawDateInput(0, 0, y1, true);
					y1 += PageLayout.InputToLabel;
					DrawText("所轄の税務署", y1);
					y1 += PageLayout.LabelToInput;
					DrawIT(3, PageLayout.OfficeWidth, "税務署長殿", y1);
					y1 += PageLayout.InputToLabel;
					DrawText("都道府県税事務所", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(47, -1, PageLayout.OfficeWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("市町村役場", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(48, -1, PageLayout.OfficeWidth, y1);
					break;
				case 1:
					DrawText("法人名", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(4, -1, PageLayout.CompanyWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("法人名(ひらがな)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(42, -1, PageLayout.CompanyWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("法人名(カタカナ)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(5, -1, PageLayout.CompanyWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("事業目的(定款等に記載しているもの)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(34, -1, PageLayout.PurposeWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("事業目的(現に営んでいるもの又は営む予定のもの)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(35, -1, PageLayout.PurposeWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("設立年月日", y1);
					y1 += PageLayout.LabelToInput;
					DrawDateInput(23, 0, y1, true);
					y1 += PageLayout.InputToLabel;
					DrawText("事業年度", y1);
					y1 += PageLayout.LabelToInput;
					// DrawText with x -1 returns the label width + 10, which DrawDateInput uses as
					// its offset, so the date fields start right after the label.
					DrawDateInput(26,
						DrawText("(自)", -1, y1),
						y1, false);
					y1 += PageLayout.LabelToInput + 5;
					DrawDateInput(28,
						DrawText("(至)", -1, y1),
						y1, false);
					y1 += PageLayout.InputToLabel;
					DrawText("事業開始(見込み)年月日", y1);
					y1 += PageLayout.LabelToInput;
					DrawDateInput(36, 0, y1, true);
					y1 += PageLayout.InputToLabel;
					DrawText("一期目の事業年度末日", y1);
					y1 += PageLayout.LabelToInput;
					DrawDateInput(39, 0, y1, true);
					break;
				case 2:
					DrawText("資本金又は出資金の額", y1);
					y1 += PageLayout.LabelToInput;
					DrawIT(30, PageLayout.OfficeWidth, "円", y1);
					y1 += PageLayout.InputToLabel;
					DrawText("消費税の新設法人に該当することとなった\r\n事業年度の開始の日", y1);
					// The label spans two lines, so the gap is doubled.
					y1 += PageLayout.LabelToInput * 2;
					DrawDateInput(31, 0, y1, true);
					break;
				case 3:
					DrawText("① 本店又は主たる事務所の所在地", y1);
					y1 += PageLayout.InputToLabel;
					DrawText("郵便番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(6, -1, PageLayout.PostalWidth, y1);
					y1 += PageLayout.LabelToInput;
					DrawText("住所", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(7, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("住所(フリガナ)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(45, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("電話番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawTelInput(8, y1);
					y1 += PageLayout.LabelToInput + PageLayout.InputToLabel;
					DrawText("② 納税地の所在地", y1);
					y1 += PageLayout.InputToLabel;
					DrawText("郵便番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(11, -1, PageLayout.PostalWidth, y1);
					y1 += PageLayout.LabelToInput;
					DrawText("住所", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(12, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.LabelToInput;
					DrawText("住所(フリガナ)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(44, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.LabelToInput;
					DrawText("電話番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawTelInput(13, y1);
					break;
				case 4:
					DrawText("代表者氏名", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(16, -1, PageLayout.PersonWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("代表者氏名(ひらがな)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(43, -1, PageLayout.PersonWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("代表者氏名(カタカナ)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(17, -1, PageLayout.PersonWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("郵便番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(18, -1, PageLayout.PostalWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("住所", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(19, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("住所(フリガナ)", y1);
					y1 += PageLayout.LabelToInput;
					DrawInput(46, -1, PageLayout.AddressWidth, y1);
					y1 += PageLayout.InputToLabel;
					DrawText("電話番号", y1);
					y1 += PageLayout.LabelToInput;
					DrawTelInput(20, y1);
					break;
				default:
					return;
			}

			s2 = GP_INARY[mode];
			s1 = "右記の説明をよく読み、適当な文字を入力してください。\r\n" +
				"キー操作：Tab 次の入力へ    Shift+Tab 前の入力へ   Alt+N 次の項目へ";
			coutl = GetSetColor(CKEY.MODE, (int)CK_MODE.CIN_FR);

			DrawTitle(s2, s1, coutl);

			y1 += PageLayout.InputToLabel;
			Padding pd = PLFile.Padding;
			DrawNextBtn(pd.Left, y1);
		}

		//文字出力
		private int DrawText(string t, int x, int y) {
			Graphics g;
			SizeF sf;
			if (x < 0) {
				Padding p = PLFile.Padding;
				x = p.Left;
			}

			g = bg.Graphics;
			g.DrawString(t, PLFile.Font, Brushes.Black, x, y);
			sf = g.MeasureString(t, PLFile.Font);
			return (int)sf.Width + 10;
		}

		/// <summary>
		/// Draws at the left padding without measuring, for labels on their own line.
		/// </summary>
		private void DrawText(string t, int y) {
			Graphics g = bg.Graphics;
			Padding p = PLFile.Padding;
			g.DrawString(t, PLFile.Font, Brushes.Black, p.Left, y);
		}

		/// <summary>
		/// Places the input directly after the label.
		/// </summary>
		private void DrawTI(string t , int id, int w, int y) {
			int x;
			Padding p = PLFile.Padding;
			x = p.Left;
			x = DrawText(t, x, y) + x;
			DrawInput(id, x, w, y);
		}

		/// <summary>
		/// Places the input at the left padding and the trailing text 10 pixels after its width.
		/// </summary>
		private void DrawIT(int id, int w, string t, int y) {
			Graphics g;
			int x;

			Padding p = PLFile.Padding;
			x = p.Left;
			g = bg.Graphics;
			DrawInput(id, x, w, y);
			g.DrawString(t, PLFile.Font, Brushes.Black, w + x + 10, y);
		}

		/// <summary>
		/// Label, then input, then trailing text, with the same spacing as DrawTI and DrawIT.
		/// </summary>
		private void DrawTIT( string t, int id, int w, string t2, int y) {
			Graphics g;
			int x;

			Padding p = PLFile.Padding;
			x = p.Left;
			g = bg.Graphics;
			x = DrawText(t, x, y) + x;
			DrawInput(id, x, w, y);
			g.DrawString(t2, PLFile.Font, Brushes.Black, w + x + 10, y);
		}

		//和暦のコンボボックス時のUIメソッド
		private void DrawDateInput(int id, int x, int y, bool nen) {
			Graphics g = bg.Graphics;

			Padding p = PLFile.Padding;
			x = p.Left + x;

			if (nen) {
				x = DrawText("平成", x, y) + x;
				DrawInput(id, x, PageLayout.DateWidth, y);
				x += PageLayout.DateWidth + 7;
				x = DrawText("年", x, y) + x;
				++id;
			}
			DrawInput(id, x, PageLayout.DateWidth, y);
			x += PageLayout.DateWidth + 7;
			x = DrawText("月", x, y) + x;
			DrawInput(id + 1, x, PageLayout.DateWidth, y);
			x += PageLayout.DateWidth + 7;
			g.DrawString("日", PLFile.Font, Brushes.Black, x, y);
		}

		//電話番号用のUIメソッド
		private void DrawTelInput(int id, int y) {
			Graphics g = bg.Graphics;
			int x;

			Padding p = PLFile.Padding;
			x = p.Left;
			DrawInput(id, x, PageLayout.PhoneWidth, y);
			x += PageLayout.PhoneWidth + 10;
			x = DrawText("-", x, y) + x;
			DrawInput(id + 1, x, PageLayout.PhoneWidth, y);
			x += PageLayout.PhoneWidth + 10;
			x = DrawText("-", x, y) + x;
			DrawInput(id + 2, x, PageLayout.PhoneWidth, y);
		}

		//説明アップデート
		private void CominExpUpdate(object id) {
			IItem t;
			string txt, ttl;
			t = GetItem(ModeType.INPUT, id);
			txt = t.GetString((short)IK_IN.EXP);
			ttl = t.GetString((short)IK_IN.NM);
			UHLUpdate(txt, ttl, true);
		}

		//ドロップダウンの列挙
		private string[] GetCominSelect(int id) {
			// Builds a colon-separated list starting with the current value; empty entries are
			// dropped, so an empty current value adds nothing. Year IDs offer 18 to 29, month IDs
			// 1 to 12, day IDs 1 to 31. Address and phone parts instead offer the matching values
			// from the other address blocks, and these replace the list, so the current value is
			// not included. Example: ID 0 holding "25" yields 25, 18, 19, …, 29, with 25 appearing
			// twice. A value containing a colon is split apart.
			string stack = GetComIn(id) + ":";
			string[] strary;
			switch (id) {
				case 0:
				case 23:
				case 31:
				case 36:
				case 39:
					for (int n = 18; n < 30; ++n) {
						stack = stack + n + ":";
					}
					break;
				case 1:
				case 24:
				case 26:
				case 28:
				case 32:
				case 37:
				case 40:
					for (int n = 1; n < 13; ++n) {
						stack = stack + n + ":";
					}
					break;
				case 2:
				case 25:
				case 27:
				case 29:
				case 33:
				case 38:
				case 41:
					for (int n = 1; n < 32; ++n) {
						stack = stack + n + ":";
					}
					break;
				case 3:
					break;
				case 4:
					break;
				case 5:
					break;
				case 6:
					stack = GetComIn(11) + ":" + GetComIn(18);
					break;
				case 7:
					stack = GetComIn(12) + ":" + GetComIn(19);
					break;
				case 8:
					stack = GetComIn(13) + ":" + GetComIn(20);
					break;
				case 9:
					stack = GetComIn(14) + ":" + GetComIn(21);
					break;
				case 10:
					stack = GetComIn(15) + ":" + GetComIn(22);
					break;
				case 11:
					stack = GetComIn(6) + ":" + GetComIn(18);
					break;
				case 12:
					stack = GetComIn(7) + ":" + GetComIn(19);
					break;
				case 13:
					stack = GetComIn(8) + ":" + GetComIn(20);
					break;
				case 14:
					stack = GetComIn(9) + ":" + GetComIn(21);
					break;
				case 15:
					stack = GetComIn(10) + ":" + GetComIn(22);
					break;
				case 16:
					break;
				case 17:
					break;
				case 18:
					stack = GetComIn(6) + ":" + GetComIn(11);
					break;
				case 19:
					stack = GetComIn(7) + ":" + GetComIn(12);
					break;
				case 20:
					stack = GetComIn(8) + ":" + GetComIn(13);
					break;
				case 21:
					stack = GetComIn(9) + ":" + GetComIn(14);
					break;
				case 22:
					stack = GetComIn(10) + ":" + GetComIn(15);
					break;
				case 30:
					break;
				case 34:
					break;
				case 35:
					break;
				case 42:
					break;
				case 43:
					break;
				case 44:
					stack = GetComIn(45) + ":" + GetComIn(46);
					break;
				case 45:
					stack = GetComIn(44) + ":" + GetComIn(46);
					break;
				case 46:
					stack = GetComIn(45) + ":" + GetComIn(44);
					break;
			}
			strary = stack.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
			return strary;
		}

		//条件用の選択欄表示
		private void DispCond(IDisp disp, bool select) {
			Graphics g = bg.Graphics;
			Color c1;
			if (select) {
				c1 = Color.FromArgb(255, 255, 120);
			} else {
				c1 = Color.White;
			}
			Rectangle r = disp.GetRect();
			GP.InOutCrcl(g, 1f, r, c1, Color.White, true);
			if (GetCondCheck(ILGetSelInd(InMode.COND), disp.GetID())) {
				r = new Rectangle(r.X + PageLayout.DotInset, r.Y + PageLayout.DotInset, r.Width - (PageLayout.DotInset << 1), r.Height - (PageLayout.DotInset << 1));
				g.FillEllipse(Brushes.Blue, r);
			}
		}

		//全条件の表示
		private void AllDispCond() {
			Graphics g = bg.Graphics;
			int i;
			string[] strAry;
			IItem item;
			string t1, ex;
			g.Clear(GetSetColor(CKEY.MODE, (int)CK_MODE.CND_BC));
			dispAry.Clear();

			item = GetItem(ModeType.COND, ILGetSelInd(InMode.COND));
			t1 = item.GetString((short)IK_CND.TL);
			ex = item.GetString((short)IK_CND.EXP);
			string str = "右記の説明をよく読み、該当する答えをクリックで選択してください。";
			DrawTitle(t1, str, GetSetColor(CKEY.MODE, (int)CK_MODE.CND_FR));
			UHLUpdate(ex, t1, true);
			strAry = item.GetString((short)IK_CND.A).Split(SPARY, StringSplitOptions.RemoveEmptyEntries);
			for (i = 0; i < strAry.Length; ++i) {
				DrawCheck(strAry[i], i);
			}

			DrawNextBtn(PLFile.Padding.Left, (i + 4) * 50);
		}

		/*------------------------------------------------------
			「説明を表示する対象」を切り替えるボタン

		------------------------------------------------------*/
		//アイコンの表示
		private void DispExpBtn(bool select) {
			Rectangle r;
			string txt;
			Graphics g = bg.Graphics;
			r = ((IDisp)dispAry[0]).GetRect();
			Color c1;
			if (select) {
				c1 = Color.Pink;
			} else {
				c1 = Color.White;
			}
			SolidBrush b = new SolidBrush(c1);
			g.FillRectangle(b, r);
			b.Dispose();
			DispExp(r, true);
			if (!uFlowHL.UseWaitCursor) {
				txt = "説明ON";
			} else {
				txt = "説明OFF";
			}
			g.DrawString(txt, PLFile.Font, Brushes.Black, r, dispSF);
		}

		/*------------------------------------------------------
			FileInput処理時に必要なメソッド

		------------------------------------------------------*/
		//disp
		private void DispFile(IDisp disp, bool select) {
			bool vt = false;
			Graphics g;
			Rectangle r;
			Point[] pt;

			string str = null;

			if (disp != null) {
				int ind = disp.GetID();
				if (ind < 0) {
					DispExpBtn(select);
				} else {
					g = bg.Graphics;
					r = disp.GetRect();
					switch (((IItem)disp).GetType()) {
						case (short)Disp.TXT:
							str = GetComIn(ind);
							vt = !String.IsNullOrEmpty(disp.GetString(0));
							break;
						case (short)Disp.SLC:
							g.FillRectangle(Brushes.White, r);
							Color ccol;
							if (select) {
								ccol = GetSetColor(CKEY.DISP, (int)CK_DISP.SELFCS);
							} else {
								ccol = GetSetColor(CKEY.DISP, (int)CK_DISP.SEL);
							}
							Pen sp = new Pen(ccol, 2f);
							sp.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
							g.DrawRectangle(sp, r);
							sp.Dispose();
							int dind = GetDispInd(disp);
							// A position of -1 (not found) falls back to 0.
							if (dind < 1) dind = 0;
							str = GetSelIn(dind);
							vt = !String.IsNullOrEmpty(disp.GetString(0));
							break;
						case (short)Disp.CHK:
							Color cc;
							if (select) {
								cc = GetSetColor(CKEY.DISP, (int)CK_DISP.CHKFCS);
							} else {
								cc = GetSetColor(CKEY.DISP, (int)CK_DISP.CHK);
							}
							Pen p2 = new Pen(cc, 2f);
							g.DrawRectangle(p2, r);
							p2.Dispose();
							// An unchecked box keeps only its frame.
							if (GetCheckIn(disp, GetFileID()) <= 0) {
								return;
							}
							vt = !String.IsNullOrEmpty(disp.GetString(0));
							Pen p = new Pen(Color.Blue, 2f);
							if (vt) {
								// Tick from the left middle, down to one third of the width at the
								// bottom, up to the top-right corner.
								pt = new Point[] { new Point(r.X, r.Y + r.Height / 2), new Point(r.X + r.Width / 3, r.Bottom), new Point(r.Right, r.Y) };
								g.DrawLines(p, pt);
							} else {
								g.DrawEllipse(p, r);
							}
							p.Dispose();
							return;
						case (short)Disp.EFL:
							DispExp(r, expDisp == disp);
							return;
					}
					DispString(g, vt, str, r, Color.Blue);
				}
			}
		}

		/// <summary>
		/// Scales the font so the text fits. For vertical text it first shrinks to fit the width,
		/// then takes the height ratio; for horizontal text it shrinks to fit the height, then
		/// takes the width ratio. The final ratio is clamped to 0.7 to 1. Example: text 125 wide in
		/// a 100-wide box gives 0.8, so 80% size; text 200 wide gives 0.5, raised to 0.7, and it
		/// may overrun. Empty or null text draws nothing.
		/// </summary>
		private void DispString(Graphics g, bool tate, string text, Rectangle r, Color c) {
			if (text == null || text.Length < 1) return;
			Font  font = this.Font;
			float i;
			StringFormat sf = new StringFormat(dispSF);
			if (tate) {
				sf.FormatFlags = StringFormatFlags.DirectionVertical;
				PointF pt = r.Location;
				SizeF size = g.MeasureString(text, font, pt, sf);
				float f = r.Width;
				if (f < size.Width) {
					float fwid = r.Width;
					i = (float)(fwid / size.Width);
					font = new Font(font.FontFamily, (float)((double)font.Size * (double)i ));
					size = g.MeasureString(text, font, pt, sf);
				}
				float rht = r.Height;
				i = (float)(rht / size.Height);
			} else {
				SizeF size = g.MeasureString(text, font);
				double hei = r.Height;
				if (hei < size.Height) {
					double rh = r.Height;
					i = (float)(rh / size.Height);
					font = new Font(font.FontFamily, (float)((double)font.Size * (double)i));
					size = g.MeasureString(text, font);
				}
				double rw = r.Width;
				i = (float)(rw / size.Width);
			}
			if (i > 1) {
				i = 1f;
			} else if (i < .7) {
				i = 0.7f;
			}
			Font f0 = font;
			font = new Font(font.FontFamily, (float)((double)font.Size * (double)i));
			// Disposes the font from the shrink step but never the form's own font.
			if (f0 != this.Font) f0.Dispose();
			using (SolidBrush b = new SolidBrush(c)) g.DrawString(text, font, b, r, sf);
			font.Dispose();
			sf.Dispose();
		}

		/// <summary>
		/// Fills a 7-pixel triangle in the top-left corner in the explanation colour, and adds an
		/// outline when selected.
		/// </summary>
		private void DispExp(Rectangle r, bool select) {
			Point[] pt;
			Color c;
			Graphics g = bg.Graphics;

			pt = new Point[] { r.Location, new Point(r.X, r.Y + 7), new Point(r.X + 7, r.Y) };
			c = GetSetColor(CKEY.DISP, (int)CK_DISP.EXP);
			using (SolidBrush b = new SolidBrush(c)) g.FillPolygon(b, pt);
			if (select) {
				Pen p = new Pen(c, 2);
				g.DrawRectangle(p, r);
				p.Dispose();
			}
		}

		//All処理
		private void AllDisplay() {
			short mx, mn;
			IEnumerator etr;
			IDisp em;
			if (sFSet != null) {
				Graphics g = bg.Graphics;

				g.Clear(Color.White);
				g.DrawImage(sImg, 0, 0);
				DispExpBtn(false);
				if (uFlowHL.UseWaitCursor) {
					mx = 3;
				} else {
					mx = 4;
				}
				for (mn = 0; mn < mx; ++mn) {
					etr = GetFileEnm(mn);
					while (etr.MoveNext()) {
						em = (IDisp)etr.Current;
						DispFile(em, sDisp == em);
					}
				}

				bg.Render();
			}
		}

		/// <summary>
		/// Returns whether a highlight was cleared, so callers know a render is needed.
		/// </summary>
		private bool AllLeave() {
			if (sDisp == null) return false;
			DispFile(sDisp, false);
			sDisp = null;
			return true;
		}

		/// <summary>
		/// Only forgets the marker; its outline stays in the buffer until the caller redraws the
		/// page.
		/// </summary>
		private bool ExpLeave() {
			if (expDisp == null) return false;
			expDisp = null;
			return true;
		}

		/*------------------------------------------------------
			fileモード時の処理
		------------------------------------------------------*/
		private void FileExpDisp() {
			// Shows the current document's explanation and title in the fixed help panel.
			if (sFSet != null) {
				string t1, t2;
				t1 = GetSFileText(IK_FIL.EXP);
				t2 = GetSFileText(IK_FIL.TL);
				UHLUpdate(t1, t2, true);
			}
		}

		/*------------------------------------------------------
			comSetの内容を引き出す
		------------------------------------------------------*/
		private IItem GetItem(ModeType mode, object id) {
			short mde = (short)mode;
			OrderedDictionary od;

			if (mde >= 0 && mde < (short)ModeType.HLNK) {
				od = ((VComSet)comSet).dicAry[mde];
			} else if (mde == (short)ModeType.HLNK) {
				od = ((VComSet)comSet).hlnkDic;
			} else {
				return null;
			}

			if (!od.Contains(id)) return null;
			return (IItem)od[id];
		}

		//上と同様に

		private IItem GetItem(ModeType mode, int ind) {
			// Positional lookup: a negative or too-large index gives null.
			if (ind < 0) return null;
			short mde = (short)mode;
			OrderedDictionary od;

			if (mde >= 0 && mde < (short)ModeType.HLNK) {
				od = ((VComSet)comSet).dicAry[mde];
			} else if (mde == (short)ModeType.HLNK) {
				od = ((VComSet)comSet).hlnkDic;
			}else {
				return null;
			}

			if (ind >= od.Count) return null;
			return (IItem)od[ind];
		}

		private ICollection GetHlnkKeys() {
			return ((VComSet)comSet).hlnkDic.Keys;
		}

		/// <summary>
		/// Returns -1 for a mode with no dictionary.
		/// </summary>
		private int GetItemCnt(ModeType mode) {
			short mde = (short)mode;
			OrderedDictionary od;

			if (mde >= 0 && mde < (short)ModeType.HLNK) {
				od = ((VComSet)comSet).dicAry[mde];
			} else if (mde == (short)ModeType.HLNK) {
				od = ((VComSet)comSet).hlnkDic;
			} else {
				return -1;
			}
			return od.Count;
		}

		//このメソッドは起動時にファイルの初期化する
		private void InitData() {
			// Any failure to open or deserialize the definition file leaves comSet null and calls
			// Close.
			Stream st = null;
			bool e;
			IFormatter fm = new BinaryFormatter();
			e = false;
			try {
				st = new FileStream(COMSET, FileMode.Open, FileAccess.Read, FileShare.Read);
				comSet = (ValueType)fm.Deserialize(st);
			} catch (Exception) {
				e = true;
			} finally {
				if (st != null) st.Close();
				if (e) Close();
			}
		}

		//指定ファイルを簡易辞書あるいはオーダードディクショナリで分ける処理メソッド
		//VFileSet	dispAry　専用
		private IDisp GetDisp(ModeType mode, int ind) {
			// The mode's offset from DIN selects one of sFSet's four element lists (0 to 3).
			// Out-of-range input or a missing list gives null.
			if (ind < 0) return null;
			ArrayList ak;
			short mde = (short)(mode - ModeType.DIN);
			if (mde >= 0 && mde <= 3) {
				ak = ((VFileSet)sFSet).dispAry[mde];
				if (ak == null) return null;
				if (ind >= ak.Count) return null;
				return (IDisp)ak[ind];
			}
			return null;
		}

		/// <summary>
		/// The element's position within its own category list, or -1 when absent.
		/// </summary>
		private int GetDispInd(IDisp disp) {
			return ((VFileSet)sFSet).dispAry[((IItem)disp).GetType()].IndexOf(disp);
		}

		/// <summary>
		/// Gives null for categories outside 0 to 3.
		/// </summary>
		private IEnumerator GetFileEnm(short mode) {
			if (mode >= 0 && mode <= 3) return ((VFileSet)sFSet).dispAry[mode].GetEnumerator();
			return null;
		}

		/*------------------------------------------------------
			入力データファイルの読み込みと保存に必要なメソッド

		------------------------------------------------------*/
		//指定パスの入力データファイルの読み込み
		private void UpdateInput(string path) {
			// Offers to save current input first and aborts if the user cancels. A file that
			// cannot be read or deserialized leaves the current data in place.
			Stream st = null;
			if (SaveInput(true)) {
				IFormatter fm;
				fm = new BinaryFormatter();
				fm.Binder = new InBinder();
				try {
					st = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
					comIn = (ValueType)fm.Deserialize(st);
				} catch (Exception) {
					MessageBox.Show("指定されたパス\r\n" + path + "\r\nはデータ形式が異なるか開くことができません。",
						"ファイルオープンエラー");
					return;
				} finally {
					if (st != null) st.Close();
				}
				// The loaded data starts unmodified. iMode is forced to NN so ChangeMode treats
				// FILE as a fresh entry and rebuilds the page; the question and document lists are
				// then redrawn for the new input.
				inDataUpdate = false;
				SetSetStr(SK_SET.INFILE, path);
				iMode = InMode.NN;
				ChangeMode(InMode.FILE, 0, true);
				ILRedrawFromCond();
			}
		}

		//ダイアログで選んだ入力データファイルの読み込み
		private void OpenInput() {
			// Returns without loading if the dialog is cancelled, the file already loaded is
			// picked again, or Cancel is chosen at the save prompt.
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = false;
			Stream st;
			String pre = GetSetStr(SK_SET.INFILE);
			ofd.Filter = "input files (*.in)|*.in";
			ofd.FilterIndex = 2;
			ofd.FileName = pre;					//ファイルの初期位置
			ofd.RestoreDirectory = true;				//以前に選択したファイルで初期化
			if (ofd.ShowDialog() != DialogResult.OK) return;
			else if (pre.Equals(ofd.FileName)) return;			//既に読み込んでいたファイルを選択したら終了
			else if (!SaveInput(true)) return;					//編集していたファイルがあり、保存を拒否したら終了
			// OpenFile opens the chosen file read-only.
			st = ofd.OpenFile();                                    //読み込み専用で初期化
			IFormatter fm = new BinaryFormatter();
			fm.Binder = new InBinder();
			if (st != null) {
				try {
					comIn = (ValueType)fm.Deserialize(st);
					SetSetStr(SK_SET.INFILE, ofd.FileName);
					inDataUpdate = false;
					iMode = InMode.NN;
					ChangeMode(InMode.FILE, 0, true);
					ILRedrawFromCond();
				} catch (Exception) {
					MessageBox.Show("指定されたパス\r\n" + ofd.FileName + "\r\nはデータ形式が異なるか開くことができません。",
						"ファイルオープンエラー");
				} finally {
					if (st != null) st.Close();
				}
			}
		}

		/// <summary>
		/// The first change appends the update marker to the caption, once, guarded by the flag.
		/// Passing false rewrites INFILE with its own value and clears the flag.
		/// </summary>
		private void InDataUpdate(bool update) {
			if (update) {
				if (!inDataUpdate) {
					inDataUpdate = true;
					this.Text = this.Text + " (更新)";
				}
			} else {
				SetSetStr(SK_SET.INFILE, GetSetStr(SK_SET.INFILE));
				inDataUpdate = false;
			}
		}

		/// <summary>
		/// Commits the open dropdown first so pending text counts as input. Returns false only when
		/// the prompt is cancelled; true when nothing changed, No was chosen, or the data was
		/// saved. With kakunin false it saves without asking, overwriting the file at INFILE.
		/// </summary>
		private bool SaveInput(bool kakunin) {
			InputFromCB();

			if (!inDataUpdate) return true;

			string path;
			path = GetSetStr(SK_SET.INFILE);
			if (kakunin) {
				DialogResult dr = MessageBox.Show(
					"入力データファイル\r\n" + path + "\r\nを保存しますか？",
					"保存確認", MessageBoxButtons.YesNoCancel);

				if (dr == DialogResult.Cancel) {
					return false;
				}
				if (dr == DialogResult.No) {
					return true;
				}
			}

			Stream stream;
			BinaryFormatter f = new BinaryFormatter();
			stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
			f.Serialize(stream, comIn);
			MessageBox.Show(
				"入力データファイル\r\n" + path + "\r\nを保存しました。",
				"保存完了");
			stream.Close();

			//テキスト変更なし
			InDataUpdate(false);

			return true;
		}

		/// <summary>
		/// The chosen path becomes INFILE before writing. The message shows both the previous and
		/// the new path.
		/// </summary>
		private void SaveNameInput() {
			SaveFileDialog sfd = new SaveFileDialog();
			Stream s;
			string path;
			path = GetSetStr(SK_SET.INFILE);
			sfd.DefaultExt = "in";
			sfd.Filter = "input files (*.in)|*.in";
			sfd.FilterIndex = 2;
			sfd.FileName = path;				//ファイルの初期位置
			sfd.RestoreDirectory = true;		//以前に選択したファイルで初期化
			if (sfd.ShowDialog() == DialogResult.OK) {
				s = sfd.OpenFile();				//ファイルを開く
				if (s != null) {
					//入力データのファイル名をパスに保存
					SetSetStr(SK_SET.INFILE, sfd.FileName);

					//入力データを保存
					IFormatter fm = new BinaryFormatter();
					fm.Serialize(s, comIn);
					MessageBox.Show(
						"入力データファイル\r\n" + path + "を\r\n" + sfd.FileName + "\r\nに保存しました。",
						"保存完了");

					//テキスト変更なし
					inDataUpdate = false;
					s.Close();
				}
			}
		}

		/*------------------------------------------------------
			設定ファイルの保存
		------------------------------------------------------*/
		//設定ファイルの更新
		private void SaveSetting() {
			// Overwrites the settings file with vSet; called only from FormClosing once closing
			// goes ahead.
			BinaryFormatter f = new BinaryFormatter();
			Stream s = new FileStream(SETFILE, FileMode.Create, FileAccess.Write, FileShare.None);
			f.Serialize(s, vSet);
			s.Close();
		}

		/*------------------------------------------------------
			印刷ルーチン

		------------------------------------------------------*/
		//ページイベントのカスタマイズ
		private void PrintFile(object sender, PrintPageEventArgs e) {
			// Prints the current document once per callback. printMode -1 marks the start of a job
			// and printInd counts copies. With 3 copies, pages run for printInd 0, 1 and 2, then
			// the job ends and printMode is reset to -1.
			if (printMode < 0) {
				printInd = 0;
				printMode = 0;
			}
			Graphics gp = e.Graphics;
			int n;
			BasePrint(gp, sFSet);
			n = printInd + 1;
			if (n < pSet.Copies) {
				printInd = n;
				e.HasMorePages = true;
			} else {
				printMode = -1;
				e.HasMorePages = false;
			}
		}

		//印刷
		private void PrintFile() {
			// pSet is taken from the dialog before Print so the page handler reads the chosen copy
			// count.
			printMode = -1;
			PrintDocument pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(PrintFile);
			PrintDialog pdd = new PrintDialog();
			pdd.AllowPrintToFile = true;
			pdd.ShowNetwork = true;
			pdd.Document = pd;
			if (pdd.ShowDialog() == DialogResult.OK) {
				pSet = pdd.PrinterSettings;
				pdd.Document.Print();
			}
		}

		//印刷プレビュー
		private void PrintPreview() {
			// pSet comes from the document's default settings; the preview window is shown
			// modelessly and calls the handler as it renders.
			printMode = -1;
			PrintDocument pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(PrintFile);
			PrintPreviewDialog ppd = new PrintPreviewDialog();
			ppd.Document = pd;
			ppd.WindowState = FormWindowState.Maximized;
			ppd.UseAntiAlias = true;
			pSet = pd.PrinterSettings;
			ppd.Show(this);
		}

		/// <summary>
		/// Prints each document item that applies and whose image file exists. The end is the item
		/// count, or ToPage when a page range was chosen. At job start it finds the first printable
		/// item from FromPage - 1 and cancels with a message if none exists. Uncollated copies
		/// repeat each item; collated copies restart from printTop. Example with items 0 and 2
		/// printable and 2 copies: uncollated prints 0, 0, 2, 2; collated prints 0, 2, 0, 2.
		/// </summary>
		private void PrintAll(object sender, PrintPageEventArgs e) {
			IItem t;
			int i1 = GetItemCnt(ModeType.FILE), n;
			if (pSet.PrintRange == PrintRange.SomePages &&
				i1 > pSet.ToPage)
				i1 = pSet.ToPage;
			string pth;
			if (printMode < 0) {
				// FromPage is 1-based, while item indices start at 0.
				n = (pSet.PrintRange == PrintRange.SomePages) ? pSet.FromPage - 1 : 0;
				printInd = n;
				if (n < 0) printInd = 0;
				t = GetItem(ModeType.FILE, printInd);
				pth = (t == null) ? "" : PICFRD + t.GetString((short)IK_FIL.PATH) + EXT;
				for (; (!GetCondCheck(t) || !File.Exists(pth)); printInd = n) {
					n = printInd + 1;
					if (n >= i1) {
						e.Cancel = true;
						MessageBox.Show("印刷範囲の中に使用書類がありませんでした。", "印刷範囲指定エラー");
						return;
					}
					t = GetItem(ModeType.FILE, n);
					pth = PICFRD + t.GetString((short)IK_FIL.PATH) + EXT;
				}
				printTop = printInd;
				printMode = 0;
			}
			Graphics gp = e.Graphics;
			t = GetItem(ModeType.FILE, printInd);
			// The item is passed to BasePrint the same way PrintFile passes sFSet.
			BasePrint(gp, (ValueType)t);

			int i2;
			// Uncollated: printMode counts copies of the current item before moving on.
			if (!pSet.Collate) {
				i2 = printMode + 1;
				if (i2 < pSet.Copies) {
					printMode = i2;
					e.HasMorePages = true;
					return;
				} else {
					printMode = 0;
				}
			}

			// Advances to the next printable item; reaching i1 ends the pass.
			for (; ; ) {
				n = printInd + 1;
				printInd = n;
				if (n == i1) break;
				IItem li = GetItem(ModeType.FILE, n);
				string ne = PICFRD + li.GetString((short)IK_FIL.PATH) + EXT;
				if (GetCondCheck(li) && File.Exists(ne)) {
					e.HasMorePages = true;
					return;
				}
			}

			// Collated: after a full pass, start the next copy from the first printable item.
			if (pSet.Collate) {
				i2 = printMode + 1;
				if (i2 < pSet.Copies) {
					printMode = i2;
					printInd = printTop;
					e.HasMorePages = true;
					return;
				}
			}

			printMode = -1;
			e.HasMorePages = false;
		}

		//印刷
		private void PrintAll() {
			printMode = -1;
			PrintDocument pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(PrintAll);
			PrintDialog pdd = new PrintDialog();
			pdd.AllowSomePages = true;
			pdd.AllowPrintToFile = true;
			pdd.ShowNetwork = true;
			pdd.Document = pd;
			if (pdd.ShowDialog() == DialogResult.OK) {
				pSet = pdd.PrinterSettings;
				pdd.Document.Print();
			}
		}

		//印刷プレビュー
		private void PrintPreviewAll() {
			printMode = -1;
			PrintDocument pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(PrintAll);
			PrintPreviewDialog ppd = new PrintPreviewDialog();
			ppd.Document = pd;
			ppd.WindowState = FormWindowState.Maximized;
			ppd.UseAntiAlias = true;
			pSet = pd.PrinterSettings;
			ppd.Show(this);
		}

		//説明印刷メソッド
		private void PrintExp(object sender, PrintPageEventArgs e) {
			// printMode selects a dictionary (below HLNK from comSet.dicAry, otherwise the term
			// dictionary) and printInd the entry. Each entry prints as a framed title with wrapped
			// text below. If the text would end past y 1140, the page ends and the next one
			// resumes at the same entry. Example: at y 1000 with text 100 high, 100 + 1040 + 10
			// exceeds 1140, so a new page starts.
			IItem t;
			string txt, t1;

			Graphics g = e.Graphics;
			Color c = Color.White;
			g.Clear(c);
			int m = printMode, cnt, z;
			OrderedDictionary od;
			if (m < (short)ModeType.HLNK) {
				od = ((VComSet)comSet).dicAry[m];
			} else {
				od = ((VComSet)comSet).hlnkDic;
			}
			cnt = od.Count;
			RectangleF rt = new RectangleF(20, 20, 760, 15);
			RectangleF rt1;
			rt1 = rt;
			for (; printInd < cnt; ++printInd) {
				t = (IItem)od[printInd];
				switch (t.GetType()) {
					case (short)ModeType.INPUT:
						t1 = "[基礎入力項目] " + t.GetString((short)IK_IN.NM);
						txt = t.GetString((short)IK_IN.EXP);
						break;
					case (short)ModeType.EXP:
						t1 = "[申請書上の説明] " + t.GetString((short)IK_EXP.TL);
						txt = t.GetString((short)IK_EXP.EXP);
						break;
					case (short)ModeType.COND:
						t1 = "[入力前質疑の説明] " + t.GetString((short)IK_CND.TL);
						txt = t.GetString((short)IK_CND.EXP);
						break;
					case (short)ModeType.FILE:
						t1 = "[ファイルの説明] " + t.GetString((short)IK_FIL.TL);
						txt = t.GetString((short)IK_FIL.EXP);
						break;
					case (short)ModeType.HLNK:
						t1 = "[語句説明] " + t.GetString((short)IK_HLNK.NM);
						txt = "<内容>\r\n" + t.GetString((short)IK_HLNK.ITEM) + "\r\n<利点>\r\n" + t.GetString((short)IK_HLNK.MEL) + "\r\n<欠点>\r\n" + t.GetString((short)IK_HLNK.DEM) + "\r\n<方法>\r\n" + t.GetString((short)IK_HLNK.WAY);
						break;
					default:
						// Entries whose type has no label are skipped.
						continue;
				}

				SizeF sf = g.MeasureString(txt, this.Font, 760);
				double wd1 = rt1.Y + 40;
				if ((sf.Height + wd1 + 10) > 1140) {
					e.HasMorePages = true;
					return;
				}

				g.DrawRectangle(Pens.Black, rt1.X, rt1.Y, rt1.Width, rt1.Height);
				g.DrawString(t1, this.Font, Brushes.Black, rt1, dispSF);
				rt1.Y += 25;
				rt1.Height = sf.Height + 5;
				g.DrawString(txt, this.Font, Brushes.Black, rt1);
				rt1.Y = rt1.Height + rt1.Y;
				rt1.Height = 15;
			}
			printInd = 0;
			// Advances printMode, stopping at the next value listed in the switch; unlisted values
			// are skipped. Passing 7 ends the job.
			for (; printMode < 7; ) {
				z = printMode + 1;
				printMode = z;
				switch (z) {
					case 0:
					case 3:
					case 4:
					case 5:
					case 6:
						e.HasMorePages = true;
						return;
					default:
						continue;
				}
			}
			printMode = 0;
			e.HasMorePages = false;
		}

		//印刷
		private void PrintExp() {
			// Preview only, starting at the first dictionary and entry 0; no printer settings are
			// read.
			PrintDocument pd = new PrintDocument();
			pd.PrintPage += new PrintPageEventHandler(PrintExp);
			printMode = 0;
			printInd = 0;
			PrintPreviewDialog ppd = new PrintPreviewDialog();
			ppd.Document = pd;
			ppd.WindowState = FormWindowState.Maximized;
			ppd.UseAntiAlias = true;
			ppd.Show(this);
		}

		/*------------------------------------------------------
			ユーザーインターフェイスリストのインターフェイス
		------------------------------------------------------*/
		//受信メソッド
		private bool Del_ILReceive(ValueType sp) {
			// Callback through which the item lists report actions and display requests. Unknown
			// send codes return false.
			switch (((SendParam)sp).send) {
				case SendCode.ACT:
					return UILAction(sp);
				case SendCode.DISP:
					UILDisp(sp);
					return true;
			}
			return false;
		}

		//リクエストメソッド
		private object Del_ILGet(ValueType gp) {
			// The lists ask the form for colours; cond is the key within the IL colour group.
			int k = ((GetParam)gp).cond;
			return GetSetColor(CKEY.IL, k);
		}

		/// <summary>
		/// Only SEL is handled; other actions are accepted as true. For COND and FILE an item that
		/// does not apply is refused with false. A COMIN page is always accepted. The switch then
		/// moves forward to the mode and index chosen.
		/// </summary>
		private bool UILAction(ValueType sp) {
			if (((SendParam)sp).act != ActCode.SEL) return true;

			object od;
			int n = ((SendParam)sp).mode;
			int m = ((SendParam)sp).item;

			switch (n) {
				case (int)InMode.COND:
					od = GetItem(ModeType.COND, m);
					if (!GetCondCheck(od)) return false;
					break;
				case (int)InMode.FILE:
					od = GetItem(ModeType.FILE, m);
					if (!GetCondCheck(od)) return false;
					break;
			}
			ChangeMode((InMode)n, (short)m, true);
			return true;
		}

		/// <summary>
		/// Builds three lists whose array index equals their InMode value (COND 0, COMIN 1, FILE
		/// 2). Each list's colours come from the MODE group: 2n is the text colour and 2n+1 the
		/// background, the same pairs UCEColor and UpdateAllColor use.
		/// </summary>
		private void InitUIL() {
			uilAry = new UItemList[3];
			UItemList uil;
			for (int n = 0; n < 3; ++n) {
				uil = new UItemList(Del_ILReceive, Del_ILGet);
				uil.Font = new Font(FontFamily.GenericSerif, 10, FontStyle.Bold);
				uil.Padding = new Padding(FL_PAD);
				uil.SetMode((short)n);
				uil.SetRegion(FL_ITEMH, FL_BDH);
				int i = n << 1;
				uil.BackColor = GetSetColor(CKEY.MODE, i+1);
				uil.ForeColor = GetSetColor(CKEY.MODE, i);
				switch (n) {
					case (int)InMode.COND:
						uil.SetHead(30, "使用書類選択");
						uil.ItemUpdate(GetItemCnt(ModeType.COND));
						break;
					case (int)InMode.COMIN:
						uil.SetHead(30, "基礎入力項目");
						uil.ItemUpdate(GP_INARY.Length);
						break;
					case (int)InMode.FILE:
						uil.SetHead(30, "各種申請書・届出書");
						uil.ItemUpdate(GetItemCnt(ModeType.FILE));
						break;
				}
				uilAry[n] = uil;
				PLItemList.Controls.Add(uil);
				// Each new list moves to the front of the panel's child order.
				PLItemList.Controls.SetChildIndex(uil, 0);
			}
		}

		/// <summary>
		/// Affects only the current stage's list; it does nothing for START, NN and MAX.
		/// </summary>
		private void ILSetSelectInd(int selInd) {
			short m = (short)iMode;
			if (m >= 0 && m <= 2) ((UItemList)uilAry[m]).SelectItem(selInd);
		}

		private void ILRedrawFromCond() {
			((UItemList)uilAry[0]).RedrawAllItem();
			((UItemList)uilAry[2]).RedrawAllItem();
		}

		/// <summary>
		/// Stages without a list (START, NN, MAX) report -1.
		/// </summary>
		private int ILGetSelInd(InMode mode) {
			short mod = (short)mode;
			if (mod >= 0 && mod <= 2) return uilAry[mod].GetSelectInd();
			return -1;
		}

		/*------------------------------------------------------
			ヘルプリンク片面の初期化
		------------------------------------------------------*/
		private void InitUHL() {
			//固定ヘルプリンクの初期化
			UHelpLink uHL;
			// The fixed help panel fills column 2, row 1, of the table. Its SetMode(1) makes
			// Del_HLGet answer its colour queries from the KHL group.
			uHL = new UHelpLink(Del_HLReceive, Del_HLGet);
			uFixHL = uHL;
			uHL.Dock = DockStyle.Fill;
			uFixHL.SetMode(1);

			Color c, c1;
			Color bc = GetSetColor(CKEY.KHL, (int)CK_HL.BCK);
			uFixHL.BackColor = bc;
			c1 = GetSetColor(CKEY.KHL, (int)CK_HL.WAKU);
			uFixHL.ForeColor = c1;

			TLPForm.Controls.Add(uFixHL, 2, 1);

			//フロート型ヘルプリンクの初期化
			UHLFlow uFHL;
			// The floating panel uses mode 0, so its colour queries read the FHL group. It starts
			// hidden with UseWaitCursor false, meaning floating explanations are on, and is placed
			// on top of the form's controls.
			uFHL = new UHLFlow(Del_HLReceive, Del_HLGet);
			uFlowHL = uFHL;
			uFHL.SetMode(0);
			uFlowHL.Visible = false;
			uFlowHL.UseWaitCursor = false;				//一般の説明を表示
			Point pt = new Point(20, 20);
			uFlowHL.Location = pt;


			c = GetSetColor(CKEY.FHL, (int)CK_HL.BCK);
			uFlowHL.BackColor = c;
			c1 = GetSetColor(CKEY.FHL, (int)CK_HL.WAKU);
			uFlowHL.ForeColor = c1;

			this.Controls.Add(uFlowHL);

			this.Controls.SetChildIndex(uFlowHL, 0);

			// While a field is being edited the dropdown holds focus, so wheel turns over it
			// scroll the fixed help panel instead.
			CBInput.MouseWheel += new MouseEventHandler(UHL_MouseWheel);
		}

		//コンボボックス上のマウスホイール操作
		private void UHL_MouseWheel(object sender, MouseEventArgs e) {
			((UHelpLink)uFixHL).HLScroll(e.Delta);
		}

		/*------------------------------------------------------
		ヘルプリンクのインターフェイス
		*/
		//受信メソッド
		private bool Del_HLReceive(ValueType sp) {
			// Help-panel actions are handled in UHLAction; the callback always returns false.
			switch (((SendParam)sp).send) {
				case SendCode.ACT:
					UHLAction(sp);
					break;
			}
			return false;
		}

		//リクエストメソッド
		private object Del_HLGet(ValueType gp) {
			// CLB returns the term keys; any other query is a colour request, answered from FHL
			// for mode 0 or less and from KHL otherwise.
			CKEY c;
			GetParam p = (GetParam)gp;
			switch (p.get) {
				case GetCode.CLB:
					return GetHlnkKeys();
				default:
					//色クエリ
					c = (p.mode <= 0) ? CKEY.FHL : CKEY.KHL;
					return GetSetColor(c, p.cond);
			}
		}

		private void UHLDisp(ValueType sp) {
		}

		//フロート型ヘルプリンクの呼出
		private void UHLNew(Point pt, string key) {
			// One floating window per term, found by control Name; an existing one is brought to
			// the front rather than duplicated. The optional sections are appended only when
			// non-empty.
			if (Controls.ContainsKey(key)) {
				Controls.SetChildIndex(Controls[key], 0);
			} else {
				string t, at;
				UHelpLink uHL = new UHLFlow(Del_HLReceive, Del_HLGet);
				uHL.BackColor = uFlowHL.BackColor;
				uHL.ForeColor = uFlowHL.ForeColor;
				uHL.Font = uFlowHL.Font;
				IItem il = GetItem(ModeType.HLNK, key);
				t = "【内容】\r\n" + il.GetString((short)IK_HLNK.ITEM);
				at = il.GetString((short)IK_HLNK.MEL);
				if (!String.IsNullOrEmpty(at)) {
					t += "\r\n*****************\r\n【長所】\r\n" + at;
				}
				at = il.GetString((short)IK_HLNK.DEM);
				if (!String.IsNullOrEmpty(at)) {
					t += "\r\n*****************\r\n【短所】\r\n" + at;
				}
				at = il.GetString((short)IK_HLNK.WAY);
				if (!String.IsNullOrEmpty(at)) {
					t += "\r\n*****************\r\n【方法】\r\n" + at;
				}
				uHL.Name = key;
				uHL.Update(t, key);

				// A negative x places the window left of the fixed help panel. Otherwise the
				// window is kept 30 pixels inside the right edge: form width 1200, window 300, x
				// 1000 gives 1300 > 1200, so x becomes 870. The bottom edge is clamped in the same
				// way.
				if (pt.X < 0) {
					pt.X = this.Width - 30 - uHL.Width - uFixHL.Width - this.Padding.All;
				} else if (this.Width < pt.X + uHL.Width) {
					pt.X = this.Width - 30 - uHL.Width;
				}
				if (pt.Y + uHL.Height + 30 > this.Height) {
					pt.Y = this.Height - 30 - uHL.Height - this.Padding.All;
				}
				uHL.Location = pt;
				this.Controls.Add(uHL);
				this.Controls.SetChildIndex(uHL, 0);
			}
		}

		/// <summary>
		/// fix selects the fixed panel; otherwise the floating panel is made visible and updated.
		/// </summary>
		private void UHLUpdate(string text, string title, bool fix) {
			if (fix) {
				((UHelpLink)uFixHL).Update(text, title);
			} else {
				uFlowHL.Visible = true;
				((UHelpLink)uFlowHL).Update(text, title);
			}
		}

		private void DispFHL() {
			// Toggles floating explanations and keeps the toolbar check in step. Turning them off
			// hides the panel. The hovered marker is forgotten, and the page is redrawn so markers
			// appear or disappear.
			uFlowHL.UseWaitCursor = !uFlowHL.UseWaitCursor;
			if (TSInput.Items.Count > 3) {
				((ToolStripButton)TSInput.Items[3]).Checked = !uFlowHL.UseWaitCursor;
			}
			if (uFlowHL.UseWaitCursor) uFlowHL.Visible = false;
			expDisp = null;
			AllDisplay();
		}

		/*------------------------------------------------------
			色変更
		UCEditインターフェイス
		------------------------------------------------------*/
		private bool Del_CEReceive(ValueType sp) {
			// The colour editor's callback; only actions are handled.
			if (((SendParam)sp).send == SendCode.ACT) return UCEAction(sp);
			return false;
		}

		/// <summary>
		/// The colour editor gets no data from the form.
		/// </summary>
		private object Del_CEGet(ValueType gp) {
			return null;
		}

		private bool UCEAction(ValueType sp) {
			// SEL applies one changed colour; CLS toggles the editor. The result is always false.
			switch (((SendParam)sp).act) {
				case ActCode.SEL:
					UCEColor(((SendParam)sp).item, ((SendParam)sp).cond);
					break;
				case ActCode.CLS:
					DispUCE();
					break;
			}

			return false;
		}

		/// <summary>
		/// The colour has already been stored in the settings; this reads it back and applies it to
		/// the matching control. key picks the group and cKey the slot. IL colours are fetched by
		/// the lists through Del_ILGet, so those lists only need a redraw. DISP colours need a full
		/// document redraw.
		/// </summary>
		private void UCEColor(int key, int cKey) {
			Color c, c1;
			switch(key) {
			case (int)CKEY.FORM:
				c = GetSetColor(CKEY.FORM, cKey);
				switch (cKey) {
				case (int)CK_FORM.BACK:
					this.BackColor = c;
					break;
				case (int)CK_FORM.PLIN:
					PLInput.BackColor = c;
					break;
				case (int)CK_FORM.PLIL:
					PLItemList.BackColor = c;
					break;
				}
				break;
			case (int)CKEY.MODE:
				c = GetSetColor(CKEY.MODE, cKey);
				switch (cKey) {
				case (int)CK_MODE.CND_FR:
					uilAry[0].ForeColor = c;
					uilAry[0].AllDisp();
					break;
				case (int)CK_MODE.CND_BC:
					uilAry[0].BackColor = c;
					uilAry[0].AllDisp();
					break;
				case (int)CK_MODE.CIN_FR:
					uilAry[1].ForeColor = c;
					uilAry[1].AllDisp();
					break;
				case (int)CK_MODE.CIN_BC:
					uilAry[1].BackColor = c;
					uilAry[1].AllDisp();
					break;
				case (int)CK_MODE.FIL_FR:
					uilAry[2].ForeColor = c;
					uilAry[2].AllDisp();
					break;
				case (int)CK_MODE.FIL_BC:
					uilAry[2].BackColor = c;
					uilAry[2].AllDisp();
					break;
				}
				break;
			case (int)CKEY.IL:
				switch (cKey) {
				case (int)CK_IL.ITM:
				case (int)CK_IL.SEL:
					for (short m = 0; m < 3; ++m) {
						uilAry[m].AllDisp();
					}
					break;
				}
				break;
			case (int)CKEY.KHL:
				switch (cKey) {
				case (int)CK_HL.BCK:
					c = GetSetColor(CKEY.KHL, (int)CK_HL.BCK);
					uFixHL.BackColor = c;
					break;
				case (int)CK_HL.WAKU:
					c1 = GetSetColor(CKEY.KHL, (int)CK_HL.WAKU);
					uFixHL.ForeColor = c1;
					break;
				}
				uFixHL.AllDisp();
				break;
			case (int)CKEY.FHL:
				switch (cKey) {
				case (int)CK_HL.BCK:
					c = GetSetColor(CKEY.FHL, (int)CK_HL.BCK);
					uFlowHL.BackColor = c;
					c1 = GetSetColor(CKEY.FHL, (int)CK_HL.WAKU);
					uFlowHL.ForeColor = c1;
					break;
				case (int)CK_HL.WAKU:
					c1 = GetSetColor(CKEY.FHL, (int)CK_HL.WAKU);
					uFlowHL.ForeColor = c1;
					break;
				}
				uFlowHL.AllDisp();
				break;
			case (int)CKEY.DISP:
				AllDisplay();
				break;
			}
		}

		/// <summary>
		/// The editor is created on first use; later calls only toggle its visibility.
		/// </summary>
		private void DispUCE() {
			if (uCEdit == null) {
				InitUCE();
			} else {
				uCEdit.Visible = !uCEdit.Visible;
			}
		}

		/// <summary>
		/// After a preset is applied, every coloured control is set again from the settings, then
		/// the current stage's page is redrawn. For the cover and NN the method returns before
		/// rendering.
		/// </summary>
		private void UpdateAllColor() {
			int i, d;
			Color c1;
			Color c = GetSetColor(CKEY.FORM, (int)CK_FORM.BACK);
			this.BackColor = c;
			c1 = GetSetColor(CKEY.FORM, (int)CK_FORM.PLIL);
			PLItemList.BackColor = c1;
			Color c2 = GetSetColor(CKEY.FORM, (int)CK_FORM.PLIN);
			PLInput.BackColor = c2;
			i = 0;
			do {
				d = i * 2;
				c1 = GetSetColor(CKEY.MODE, d + 1);
				uilAry[i].BackColor = c1;
				c = GetSetColor(CKEY.MODE, d);
				uilAry[i].ForeColor = c;
				uilAry[i].AllDisp();
				++i;
			} while (i < 3);

			c1 = GetSetColor(CKEY.KHL, (int)CK_HL.BCK);
			uFixHL.BackColor = c1;
			c = GetSetColor(CKEY.KHL, (int)CK_HL.WAKU);
			uFixHL.ForeColor = c;
			uFixHL.AllDisp();

			c1 = GetSetColor(CKEY.FHL, (int)CK_HL.BCK);
			uFlowHL.BackColor = c1;
			c = GetSetColor(CKEY.FHL, (int)CK_HL.WAKU);
			uFlowHL.ForeColor = c;
			if (uFlowHL.Visible) uFlowHL.AllDisp();

			switch (iMode) {
				case InMode.COND:
					AllDispCond();
					break;
				case InMode.COMIN:
					AllDispComin();
					break;
				case InMode.FILE:
					AllDisplay();
					break;
				default:
					return;
			}

			bg.Render();
		}

		/// <summary>
		/// When disposing, the finally block makes sure the base form is disposed even if releasing
		/// the components throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
