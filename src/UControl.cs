/*
 * A base control for item-list views that sends mouse, keyboard and resize events to virtual hooks
 * that subclasses override. It draws through the buffered graphics in bg, and every repaint just
 * renders that buffer. mmInd tracks the item under the mouse and selInd tracks the selected item,
 * and -1 means none for both. bg must be set before the control paints or gets mouse input,
 * because those paths call bg.Render directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

public partial class UControl:Control{
private Hashtable keyHash;
protected ValueType sPrm;
protected ValueType gPrm;
protected ValueType cUnit;
protected ArrayList chObjAry;
protected ArrayList chAry;
protected DSend dSend;
protected DGet dGet;
protected int mmInd;
protected int selInd;
protected int dropInd;

protected BufferedGraphics bg;

protected System.ComponentModel.Container components = null;

public UControl(){
	InitializeComponent();
}

// Clean up any resources being used.

//---------------------------------------------------------------------------
private void DisposeComponents(){
if(components != null){
	components.Dispose();
}//if
}
//---------------------------------------------------------------------------
protected void InitializeComponent(){
//
// Init
//
SuspendLayout();
this.Size = new Size(1,1);
this.Name = "UControl";
this.TabStop = false;
// Event Handler
this.MouseDown+= new System.Windows.Forms.MouseEventHandler(this.UC_MouseDown);
this.MouseMove+= new System.Windows.Forms.MouseEventHandler(this.UC_MouseMove);
this.Resize+= new System.EventHandler(this.UC_Resize);
this.Paint+= new System.Windows.Forms.PaintEventHandler(this.UC_Paint);
this.MouseLeave+= new System.EventHandler(this.UC_MouseLeave);
this.MouseUp+= new System.Windows.Forms.MouseEventHandler(this.UC_MouseUp);
this.KeyDown+= new System.Windows.Forms.KeyEventHandler(this.UC_KeyDown);
ResumeLayout(false);
//
}
//---------------------------------------------------------------------------
protected override sealed bool IsInputKey(Keys k){
return true;
}//-------------------------------------------
public int GetSelectInd(){return selInd;}
/// <summary>
/// Unboxing sPrm to SendParam throws if sPrm is null or holds any other value type.
/// </summary>
public short GetMode(){return ((SendParam)sPrm).mode;}
//---------------------------------------------------------------------------
private void UC_Paint(object sender,System.Windows.Forms.PaintEventArgs e){
bg.Render();
}//-------------------------------------------
private void UC_Resize(object sender,System.EventArgs e){
// The buffer is updated before ResizeAct, whose default redraws every item through AllDisp.
BufferedGraphicsUpdate();
ResizeAct();
}//-------------------------------------------
private void UC_MouseMove(object sender,System.Windows.Forms.MouseEventArgs e){
if(e.Button==MouseButtons.Left){
	Point pt=new Point(e.X,e.Y);
	DropMove(pt);
} else {
	Point pt=new Point(e.X,e.Y);
	MsMove(pt);
}//if
}//-------------------------------------------
private void UC_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e){
MsUp();
}//-------------------------------------------
private void UC_MouseLeave(object sender,System.EventArgs e){
MsLeave();
// This resets the index even when an override of MsLeave doesn't.
mmInd=-1;
}//-------------------------------------------
private void UC_KeyDown(object sender,System.Windows.Forms.KeyEventArgs e){
// The match is on the exact modifier set, so a combination such as Ctrl+Shift falls through to
// DefaultKey.
switch(e.Modifiers){
	case Keys.Shift	: ShiftPlusKey(e.KeyCode);
						break;
	case Keys.Control	: CtrlPlusKey(e.KeyCode);
						break;
	case Keys.Alt	: AltPlusKey(e.KeyCode);
						break;
	default:DefaultKey(e.KeyCode);break;
}//switch
}//-------------------------------------------
protected virtual void MsMove(Point pt){
// The item under the pointer is repainted only when the index changes. For example, moving from
// item 2 to item 5 unhighlights 2, records 5 and highlights 5. The base GetSelInd always returns
// -1, so by default no item is hit.
int index=GetSelInd(pt);
if(index==mmInd){
	SameMsMove(pt);
} else {
	ItemDisp(mmInd,false);
	mmInd=index;
	ItemDisp(index,true);
	bg.Render();
}//if
}//-------------------------------------------
protected virtual int GetSelInd(Point pt){
return -1;
}//-------------------------------------------
protected virtual void SameMsMove(Point pt){}
protected virtual void DropMove(Point pt){}
protected virtual void MsDown(){}
protected virtual void MsUp(){}
protected virtual void MsLeave(){
// This receives -1 when nothing was hovered, so ItemDisp overrides must tolerate a negative index.
ItemDisp(mmInd,false);
mmInd=-1;
bg.Render();
}//-------------------------------------------
protected virtual void CtrlPlusKey(Keys k){}
protected virtual void ShiftPlusKey(Keys k){}
protected virtual void AltPlusKey(Keys k){}
protected virtual void DefaultKey(Keys k){}
protected virtual void ResizeAct(){AllDisp();}
//---------------------------------------------------------------------------
protected virtual void ItemDisp(int ind,bool select){}
public virtual void AllDisp(){}
public virtual void AllLeave(){
// The old index is saved so ItemDisp repaints that item while selInd already reads -1.
int t=selInd;
selInd=-1;
ItemDisp(t,false);
bg.Render();
}//-------------------------------------------
protected override void Dispose(bool disposing ){
if(disposing){
	try{
		DisposeComponents();
		// The buffer is released only on an explicit dispose, alongside the component container.
		if(bg!=null) bg.Dispose();
	} finally {
		base.Dispose(true);
	}//try-fi
} else {
	base.Dispose(false);
}//if
}//Dispose

}//class ------------------------------------
