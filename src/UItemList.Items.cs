/*
 * Paints list rows and tells the owner what happened, always through dSend messages built from a
 * copy of sPrm. ItemDisp fills a row with the colour asked for via dGet and then asks the owner to
 * draw its text; SelectSend, AddItem and DropItem report a click, an add and a drag from one row
 * to another.
 */
using System.Drawing;
using System.Windows.Forms;

// 項目選択ラベル（描画と送信）
public partial class UItemList {
	protected sealed override void ItemDisp(int ind, bool select) {
		if(ind == (int)EUBtn.DISPBTN){
			DBtnDisp(select);
			return;
		}
		if(!disp || ind < 0 || ind >= itemCnt)
			return;

		CK_IL k = CK_IL.ITM;
		// Priority: pressed (hovered while it is dropInd) before focused, then selected, then
		// normal.
		if(select && dropInd == ind)
			k = CK_IL.DWN;
		else if(select)
			k = CK_IL.FCS;
		else if(selInd == ind)
			k = CK_IL.SEL;

		GetParam gp = (GetParam)gPrm;
		gp.get = GetCode.TB;
		gp.mode = GetMode();
		gp.cond = (int)k;
		Color c = (Color)dGet(gp);

		// Row ind starts at Padding.Top + headHgt + (bdHgt + itemHgt) * ind, so each row is one
		// row-plus-gap below the previous one.
		Rectangle r = new Rectangle(Padding.Left,
			Padding.Top + headHgt + (bdHgt + itemHgt)*ind,
			Width - Padding.Horizontal, itemHgt);
		using(SolidBrush b = new SolidBrush(c)) bg.Graphics.FillRectangle(b, r);

		SendParam sp = (SendParam)sPrm;
		sp.send = SendCode.DISP;
		sp.disp = DispCode.ITM;
		sp.item = ind;
		sp.mode = GetMode();
		sp.rect = r;
		sp.g = bg.Graphics;
		dSend(sp);
	}
	void BorderDisp(int j){
		// Centres the line in the gap below row j.
		int y = Padding.Top + headHgt + (bdHgt + itemHgt)*j + itemHgt + bdHgt/2;
		using(Pen p = new Pen(ForeColor, 1f)) bg.Graphics.DrawLine(p,
			Padding.Left, y, Width - Padding.Right, y);
	}
	void SelectSend(int ind){
		SendParam sp = (SendParam)sPrm;
		sp.send = SendCode.ACT;
		sp.act = ActCode.SEL;
		sp.item = ind;
		sp.mode = GetMode();
		dSend(sp);
	}
	void AddItem(){
		SendParam sp = (SendParam)sPrm;
		sp.send = SendCode.ACT;
		sp.act = ActCode.ADD;
		// The new item's index is the current count, one past the last row.
		sp.item = itemCnt;
		sp.mode = GetMode();
		dSend(sp);
	}
	void DropItem(){
		SendParam sp = (SendParam)sPrm;
		sp.send = SendCode.ACT;
		sp.act = ActCode.DROP;
		// item is the row pressed, cond the row under the mouse where it was let go.
		sp.item = dropInd;
		sp.cond = mmInd;
		sp.mode = GetMode();
		dSend(sp);
	}
}
