using System;
using System.Drawing;
using System.Windows.Forms;

public partial class UControl{
private static Bitmap scratch=new Bitmap(1,1);
//---------------------------------------------------------------------------
protected void DoStart(){
// Every control starts with empty parameters, no item under the mouse and a back buffer of its
// current size.
sPrm=new SendParam();
gPrm=new GetParam();
mmInd=selInd=dropInd=-1;
BufferedGraphicsUpdate();
}//-------------------------------------------
protected void BufferedGraphicsUpdate(){
if(bg!=null){
	bg.Dispose();
}//if
Rectangle r=new Rectangle(0,0,Math.Max(Width,1),Math.Max(Height,1));
// Until the window exists the buffer renders into a scratch bitmap, so that no handle is made
// before the control has its parent.
Graphics g=IsHandleCreated?CreateGraphics():Graphics.FromImage(scratch);
bg=BufferedGraphicsManager.Current.Allocate(g,r);
}//-------------------------------------------
protected override void OnHandleCreated(EventArgs e){
base.OnHandleCreated(e);
BufferedGraphicsUpdate();
AllDisp();
}//-------------------------------------------
private void UC_MouseDown(object sender,System.Windows.Forms.MouseEventArgs e){
// The control takes the focus so that the item lists receive their Up/Down keys.
Focus();
MsDown();
}//-------------------------------------------
public void SetMode(short mode){
SendParam sp=(SendParam)sPrm;
sp.mode=mode;
sPrm=sp;
GetParam gp=(GetParam)gPrm;
gp.mode=mode;
gPrm=gp;
}//-------------------------------------------
}//class ------------------------------------
