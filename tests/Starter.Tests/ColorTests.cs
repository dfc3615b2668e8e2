/*
 * Drives the form through the reflection helpers in T: Menu clicks an entry of a drop-down in the
 * TSForm tool strip, Move sends a mouse move to a control. One test picks the stylish theme and
 * checks its colours on the fixed help pane and first list, then edits one colour in the colour
 * editor, sets it and reverts it; the other checks that setting without a chosen swatch leaves the
 * pane alone.
 */
using System.Drawing;
using System.Windows.Forms;
using Starter;
using Xunit;

public class ColorTests {
	static void Menu(SForm f, int menu, int item) {
		ToolStripDropDownButton b = (ToolStripDropDownButton)((ToolStrip)T.Get(f, "TSForm")).Items[menu];
		T.Call(f, "TSBMIClick", b, new ToolStripItemClickedEventArgs(b.DropDownItems[item]));
	}

	static void Move(Control c, int x, int y) {
		T.Call(c, "UC_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
	}

	[Fact]
	public void ThemeAndEditedColourReachTheirControls() {
		using (SForm f = T.NewForm()) {
			Control pane = (Control)T.Get(f, "uFixHL");
			Menu(f, 1, 8);			//スタイリッシュ
			// 0xF8F8FF is THEME[1][3][0], the fixed help pane's background.
			Assert.Equal(Color.FromArgb(255, 0xF8, 0xF8, 0xFF), pane.BackColor);
			// 0xC0C0C0 matches THEME[1][1][1].
			Assert.Equal(Color.FromArgb(255, 0xC0, 0xC0, 0xC0), ((UControl[])T.Get(f, "uilAry"))[0].BackColor);

			Menu(f, 1, 5);			//色変更
			Control ce = (Control)T.Get(f, "uCEdit");
			T.Press(ce, new Point(15, 26 + 140 + 3 * 50 + 30));	//固定ヘルプの背景
			Move(ce, 60, 46);		//単色バーの上で動かして押す
			Move(ce, 150, 46);
			T.Press(ce, new Point(150, 46));
			T.Press(ce, new Point(30, 131));						//設定
			Color set = (Color)T.Get(ce, "paletColor");
			// The chosen colour differs from the theme's and reaches the pane; "戻す" then restores
			// the theme's.
			Assert.NotEqual(Color.FromArgb(255, 0xF8, 0xF8, 0xFF), set);
			Assert.Equal(set, pane.BackColor);
			T.Press(ce, new Point(205, 131));						//戻す
			Assert.Equal(Color.FromArgb(255, 0xF8, 0xF8, 0xFF), pane.BackColor);
		}
	}

	[Fact]
	public void BarsChangeNothingWithNoSwatchChosen() {
		using (SForm f = T.NewForm()) {
			Control pane = (Control)T.Get(f, "uFixHL");
			Color before = pane.BackColor;
			Menu(f, 1, 5);
			Control ce = (Control)T.Get(f, "uCEdit");
			Move(ce, 60, 46);
			Move(ce, 150, 46);
			// Nothing was pressed on a swatch first, so setting has nothing to apply.
			T.Press(ce, new Point(30, 131));
			Assert.Equal(before, pane.BackColor);
		}
	}
}
