using System.IO;
using Starter;
using Xunit;

public class InputFileTests {
	[Fact]
	public void SavedInputOpensAgainWithTheSameValues() {
		using (SForm f = T.NewForm()) {
			string path = Path.Combine(Path.GetTempPath(), "starter-test.in");
			T.Call(f, "SetSetStr", SK_SET.INFILE, path);
			T.Call(f, "SetComIn", 4, "株式会社テスト");
			T.Call(f, "SetCondCheck", 2, 0);
			T.CloseBoxes(() => T.Call(f, "SaveInput", false));
			Assert.Equal("対税理士革命 - " + path, f.Text);

			T.Call(f, "NewInput");
			Assert.Equal("", T.Call(f, "GetComIn", 4));
			Assert.False((bool)T.Call(f, "GetCondCheck", 2, 0));

			T.Call(f, "UpdateInput", path);
			Assert.Equal("株式会社テスト", T.Call(f, "GetComIn", 4));
			Assert.True((bool)T.Call(f, "GetCondCheck", 2, 0));
			Assert.Equal("FILE", T.Get(f, "iMode").ToString());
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
		}
	}
}
