/*
 * Round-trips input files through SForm's private methods. The INFILE setting names the path,
 * SaveInput writes the file while T.CloseBoxes closes any message box, NewInput clears the values,
 * and UpdateInput reads them back and sets iMode to FILE. A second test checks that the lists are
 * already greyed when the file is opened. The third test feeds two files that are not input data
 * and expects an error box, with the values and the START mode left unchanged.
 */
using System.Drawing;
using System.IO;
using Starter;
using Xunit;

public class InputFileTests {
	[Fact]
	public void SavedInputOpensAgainWithTheSameValues() {
		using (SForm f = T.NewForm()) {
			string path = Path.Combine(Path.GetTempPath(), "starter-test.in");
			// SaveInput takes its target path from this setting, so it is set first.
			T.Call(f, "SetSetStr", SK_SET.INFILE, path);
			T.Call(f, "SetComIn", 4, "株式会社テスト");
			T.Call(f, "SetCondCheck", 2, 0);
			T.CloseBoxes(() => T.Call(f, "SaveInput", false));
			Assert.Equal(T.Get(typeof(SForm), "NAME") + " - " + path, f.Text);

			T.Call(f, "NewInput");
			// Both values are blank after NewInput, so whatever appears after UpdateInput can only
			// come from the file.
			Assert.Equal("", T.Call(f, "GetComIn", 4));
			Assert.False((bool)T.Call(f, "GetCondCheck", 2, 0));

			T.Call(f, "UpdateInput", path);
			Assert.Equal("株式会社テスト", T.Call(f, "GetComIn", 4));
			Assert.True((bool)T.Call(f, "GetCondCheck", 2, 0));
			Assert.Equal("FILE", T.Get(f, "iMode").ToString());
		}
	}

	[Fact]
	public void OpenedAnswersGreyTheListsAtOnce() {
		using (SForm f = T.NewForm()) {
			string path = Path.Combine(Path.GetTempPath(), "starter-test-cond.in");
			T.Call(f, "SetSetStr", SK_SET.INFILE, path);
			// The COND value is read by reflection from iMode's own type.
			T.Call(f, "ChangeMode", T.Get(f, "iMode").GetType().GetField("COND").GetValue(null), (short)0, true);
			T.Call(f, "SetCondCheck", 0, 1);		//課税事業者を選択しない
			T.CloseBoxes(() => T.Call(f, "SaveInput", false));
			T.Call(f, "NewInput");
			T.Call(f, "UpdateInput", path);
			UControl[] lists = (UControl[])T.Get(f, "uilAry");
			foreach (UItemList list in new[] { lists[0], lists[2] }) {
				// Any pixel that changes after RedrawAllItem means the greying was not already
				// drawn when the file was opened.
				Bitmap opened = T.Shown(list);
				list.RedrawAllItem();		//灰色になるべき質問・書類
				Bitmap redrawn = T.Shown(list);
				for (int x = 0; x < opened.Width; x++)
					for (int y = 0; y < opened.Height; y++)
						Assert.Equal(redrawn.GetPixel(x, y), opened.GetPixel(x, y));
			}
		}
	}

	[Fact]
	public void FileThatIsNotInputDataChangesNothing() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "SetComIn", 4, "株式会社テスト");
			T.Set(f, "inDataUpdate", false);
			string box = T.CloseBoxes(() => T.Call(f, "UpdateInput", T.DIR + "マニュアル.html"));
			Assert.Equal("ファイルオープンエラー", box);
			Assert.Equal("株式会社テスト", T.Call(f, "GetComIn", 4));
			Assert.Equal("START", T.Get(f, "iMode").ToString());

			// T.NewForm points COMSET at data.bin, so this is a readable file of the program that
			// must still be refused.
			box = T.CloseBoxes(() => T.Call(f, "UpdateInput", T.DIR + "data" + Path.DirectorySeparatorChar + "data.bin"));
			Assert.Equal("ファイルオープンエラー", box);		//書類データは入力データではない
			Assert.Equal("株式会社テスト", T.Call(f, "GetComIn", 4));
			Assert.Equal("START", T.Get(f, "iMode").ToString());
		}
	}
}
