/*
 * A collapsible list panel with a bold centred header, a plus/minus toggle, equal-height item rows
 * separated by borders, and an add row after the items. Hit testing is pure arithmetic on the row
 * height, so SetRegion and SetHead must set the row, border and header sizes first. MsUp treats a
 * release on the pressed index as a click and any other release as a drop. The Up and Down keys
 * cycle the selection through the items and the add row.
 */
using System.Drawing;
using System.Windows.Forms;

// 項目選択ラベル
public partial class UItemList : UControl {
	// *************
	// 変数宣言
	private int headHgt;
	private string headStr;
	private int itemCnt;
	private int itemHgt;
	private int bdHgt;

	/// <summary>
	/// True while the list is expanded; SetRegion turns it on without resizing.
	/// </summary>
	private bool disp;
	// *************
	// メソッド宣言
	public UItemList(DSend ds, DGet dg) {
		dSend = ds;
		dGet = dg;
		DoStart();

		Dock = DockStyle.Top;
	}

	public void SetRegion(int itemH, int bdH){
		itemHgt = itemH;
		bdHgt = bdH;
		disp = true;
	}
	public void ItemUpdate(int cnt){
		selInd = -1;
		mmInd = -1;
		dropInd = -1;
		itemCnt = cnt;
		DispChange(false);
	}
	public void RedrawItem(int item, bool redraw){
		ItemDisp(item, false);
		if(redraw)
			bg.Render();
	}
	public void RedrawAllItem(){
		ItemAllDisp();
		bg.Render();
	}
	public void SetHead(int h, string str){
		headHgt = h;
		headStr = str;
	}
	protected sealed override int GetSelInd(Point pt) {
		if(!disp)
			return (int)EUBtn.DISPBTN;

		int boxHgt = bdHgt + itemHgt;
		int i, b;
		b = pt.Y - Padding.Top - headHgt;
		// The row index comes from the offset below the header. With itemHgt 20 and bdHgt 4 a box
		// is 24 pixels, so b 50 is row 2 at 2 pixels in (an item). b 70 falls 22 pixels in, on the
		// border, and gives -1.
		i = b / boxHgt;

		// This is checked separately because a small negative b still divides to row 0.
		if(b < 0)
			return (int)EUBtn.DISPBTN;

		// The whole row after the last item, border included, is the add button.
		if(i == itemCnt){
			return (int)EUBtn.ADDBTN;
		}else{
			if(((b%boxHgt) < itemHgt) && i <= itemCnt && i >= 0)
				return i;
		}
		return -1;
	}
	protected sealed override void DropMove(Point pt) {
		int g = GetSelInd(pt);
		// Tracks the index under the pointer during a drag so that MsUp can tell a click from a
		// drop.
		if(dropInd != g)
			dropInd = g;
	}
	protected sealed override void MsDown(){
		int p = mmInd;
		dropInd = p;
		ItemDisp(p, true);
		bg.Render();
	}
	protected sealed override void MsUp() {
		int p = mmInd;
		if(dropInd == p){
			dropInd = -1;
			switch(p){
				case (int)EUBtn.DISPBTN:
					DispChange(!disp);
					break;
				case (int)EUBtn.ADDBTN:
					AddItem();
					break;
				case -1:
					break;
				default:
					if(selInd != p)
						SelectSend(p);
					else
						ItemDisp(p, true);
					bg.Render();
					break;
			}
		}else{
			// Released somewhere other than where it was pressed, so it is handled as a drop.
			DropItem();
			dropInd = -1;
		}
	}
	protected sealed override void DefaultKey(Keys k){
		switch(k){
			case Keys.Up:
				ChangeItem(false);
				break;
			case Keys.Down:
				ChangeItem(true);
				break;
		}
	}
	public void SelectItem(int to){
		int before = selInd;

		selInd = to;
		ItemDisp(before, false);

		if(mmInd == to || to == (int)EUBtn.ADDBTN){
			ItemDisp(to, true);
		}else{
			ItemDisp(to, false);
		}
		if(to > -1)
			DispChange(true);

		bg.Render();
	}
	void ChangeItem(bool next){
		int to;
		// With itemCnt 3, Down cycles 2 to ADDBTN (-2) to 0, and Up cycles 0 to ADDBTN to 2. With
		// nothing selected (-1), Down picks 0 and Up picks the add row.
		if(next){
			to = selInd + 1;
			if(to >= itemCnt)
				to = (int)EUBtn.ADDBTN;
			else if(to < 0)
				to = 0;
		}else{
			to = selInd - 1;
			if(to < (int)EUBtn.ADDBTN)
				to = itemCnt - 1;
			else if(to < 0)
				to = (int)EUBtn.ADDBTN;
		}
		SelectSend(to);
		bg.Render();
	}
	void DispChange(bool disp){
		// Does nothing when the state is unchanged, so ItemUpdate on an already collapsed list
		// does not redraw.
		if(this.disp != disp){
			this.disp = disp;
			if(disp)
				Height = Padding.Bottom + Padding.Top +
					(bdHgt + itemHgt)*itemCnt + headHgt;
			else
				Height = Padding.Bottom + Padding.Top + headHgt;
			AllDisp();
		}
	}
	void DBtnDisp(bool select){
		// Headers shorter than 10 pixels get no toggle button.
		if(headHgt < 10)
			return;

		Graphics gra = bg.Graphics;

		float margin = (float)S_DBTN*0.5f;

		
		// The same value serves as x and y, so the 15-pixel button sits as far from the left edge
		// as from the top.
		int hgt = (int)(Padding.Top + (float)(headHgt/2) - margin);
		Pen p = new Pen(Color.Black, 1f);
		p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;


		Rectangle r;
		r = new Rectangle(
				hgt,
				hgt,
				S_DBTN,
				S_DBTN);

		Color c;
		if(select){
			c = Color.FromArgb(255,255,120);
		}else{
			c = this.BackColor;
		}
		
		using(SolidBrush b = new SolidBrush(c)) gra.FillRectangle(b, r);
		gra.DrawRectangle(p, r);
		
		float w = margin / 3f;
		// A vertical stroke is added when collapsed, turning the minus into a plus.
		if(!disp){
			float v = (float)r.X + margin;
			gra.DrawLine(p, v, (float)r.Y + w,
				v, (float)r.Bottom - w);
		}

		float h = (float)r.Y + margin;
		gra.DrawLine(p, (float)r.X + w, h,
			(float)r.Right - w, h);
		p.Dispose();

	}
	void ItemAllDisp(){
		int j = 0;
		if(j < itemCnt){
			do{
				ItemDisp(j, false);
				j++;
			}while(j < itemCnt);
		}
	}
	void BorderAllDisp(){
		int j = 0;

		// Borders go only between items, so there are itemCnt minus one of them.
		if(j < itemCnt-1){
			do{
				BorderDisp(j);
				j++;
			}while(j < itemCnt-1);
		}
	}
	public sealed override void AllDisp() {
		// A negative count returns before clearing, leaving the previous image in place.
		if(itemCnt < 0)
			return;

		Graphics g = bg.Graphics;
		g.Clear(this.BackColor);


		// ボーダーの描画
		Pen p;
		p = new Pen(ForeColor, 3.0f);
		p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;


		Rectangle r;
		r = new Rectangle(0,0,Width,Height);
		g.DrawRectangle(p, r);

		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		sf.LineAlignment = StringAlignment.Center;

		RectangleF rect;
		Font f =
			new Font(Font.FontFamily, Font.Size + 1f, FontStyle.Bold);

		r = new Rectangle(
							(int)Padding.Left, (int)Padding.Top,
							(Width-Padding.Horizontal),
							headHgt);
		rect = (RectangleF) r;

		g.DrawString(headStr, f, Brushes.Black, rect, sf);
		p.Dispose();
		f.Dispose();
		sf.Dispose();

		DBtnDisp(false);

		if(disp){
			ItemAllDisp();
			BorderAllDisp();
			ItemDisp((int)EUBtn.ADDBTN, false);
		}

		bg.Render();
	}
	static int S_DBTN = 15;
	enum EUBtn {
		MIN=-4,
		DISPBTN=-3,
		ADDBTN,
	};

}
