/*
 * Checks that both help pages sit directly under SForm's static ROOT path, which T.NewForm sets.
 */
using System.IO;
using Starter;
using Xunit;

public class HelpMenuTests {
	[Fact]
	public void HelpPagesStandWhereTheMenuLooksForThem() {
		using (SForm f = T.NewForm()) {
			string root = (string)T.Get(typeof(SForm), "ROOT");
			Assert.True(File.Exists(root + "マニュアル.html"));
			Assert.True(File.Exists(root + "はじめに.html"));
		}
	}
}
