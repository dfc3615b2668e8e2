/*
 * A ComboBox that starts hidden and treats every key as an input key, so key presses stay with the
 * control rather than being used for form navigation. Disposal releases the component container
 * before the base combo box.
 */
using System.Windows.Forms;
using System.ComponentModel;

public class UCBox:ComboBox{

protected System.ComponentModel.Container components = null;

public UCBox(){
	InitializeComponent();
}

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
this.SuspendLayout();
this.Visible = false;
this.ResumeLayout(false);
//
}
//---------------------------------------------------------------------------
protected override sealed bool IsInputKey(Keys k){
// Returning true for every key means keys such as Tab, Enter and the arrows reach this control's
// own key handling.
return true;
}//-------------------------------------------
//---------------------------------------------------------------------------
protected override void Dispose(bool disposing ){
if(disposing){
	try{DisposeComponents();}
	finally {
		// This runs in finally, so the base combo box is disposed even if disposing the container
		// throws.
		base.Dispose(true);
	}//try-fi
} else {
	base.Dispose(false);
}//if
}//Dispose
}//class ------------------------------------
