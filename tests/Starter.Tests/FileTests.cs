/*
 * Checks document pages: check and select values belong to one document and do not show on
 * another, the explanation mark opens the floating help with its entry's title, and with no
 * pictures at all Next from basic input ends on the cover.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Starter;
using Xunit;

public class FileTests {
	static void ToFile(SForm f, int ind) {
		T.Call(f, "ChangeMode", T.Get(f, "iMode").GetType().GetField("FILE").GetValue(null), (short)ind, true);
	}

	[Fact]
	public void CheckAndSelectValuesAreKeptPerDocument() {
		using (SForm f = T.NewForm()) {
			ToFile(f, 0);
			// (160, 380) lies inside check 0 at (150, 370, 20, 20) and (200, 330) inside select 0
			// at (150, 320, 200, 24) on document 0.
			T.Click(f, 160, 380);			//チェック（書類0）
			T.Click(f, 200, 330);			//選択欄（書類0）
			ComboBox cb = (ComboBox)T.Get(f, "CBInput");
			cb.Text = "小売業";
			T.Call(f, "InputFromCB");
			IDisp chk = (IDisp)((VFileSet)T.Get(f, "sFSet")).dispAry[2][0];
			Assert.Equal(1, T.Call(f, "GetCheckIn", chk, 0));
			Assert.Equal("小売業", T.Call(f, "GetSelIn", 0));
			Assert.EndsWith(" (更新)", f.Text);

			ToFile(f, 2);
			Assert.Equal(2, T.Call(f, "GetFileID"));
			Assert.Equal("", T.Call(f, "GetSelIn", 0));
			// The same check ID on document 2 uses key "2:0", still unset.
			Assert.Equal(0, T.Call(f, "GetCheckIn", chk, 2));
		}
	}

	[Fact]
	public void ExplanationMarkOpensTheFloatingWindow() {
		using (SForm f = T.NewForm()) {
			ToFile(f, 0);
			// Inside document 0's explanation mark at (360, 320, 24, 24), which opens entry 0.
			T.Click(f, 365, 325);
			Control fl = (Control)T.Get(f, "uFlowHL");
			Assert.True(fl.Visible);
			Assert.Equal("事業の種類", T.Get(fl, "title"));
		}
	}

	[Fact]
	public void NoDocumentWithAPictureLeadsBackToTheCover() {
		using (SForm f = T.NewForm()) {
			// With PICFRD pointed at a folder without pictures no document passes File.Exists; the
			// static field is restored in finally so other tests still find the pictures.
			T.Set(typeof(SForm), "PICFRD", T.DIR + "nopic" + System.IO.Path.DirectorySeparatorChar);
			try {
				T.Call(f, "ChangeMode", T.Get(f, "iMode").GetType().GetField("COMIN").GetValue(null), (short)4, true);
				T.Call(f, "TSBUniqClick", ((ToolStrip)T.Get(f, "TSInput")).Items[2], null);	//次へ
				Assert.Equal("START", T.Get(f, "iMode").ToString());
			} finally {
				T.Set(typeof(SForm), "PICFRD", T.DIR + "pic" + System.IO.Path.DirectorySeparatorChar);
			}
		}
	}
}
