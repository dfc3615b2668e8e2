/*
 * Checks the form right after construction: iMode is START, the three lists hold 3, 5 and 3 items,
 * the first displayed item has ID -1, and the help pane has its title. The second test presses the
 * third list's head and calls ItemUpdate(0).
 */
using System.Collections;
using System.Drawing;
using Starter;
using Xunit;

public class StartTests {
	[Fact]
	public void FormOpensOnTheCoverWithTheDataInItsLists() {
		using (SForm f = T.NewForm()) {
			Assert.Equal("START", T.Get(f, "iMode").ToString());
			UControl[] lists = (UControl[])T.Get(f, "uilAry");
			Assert.Equal(new[] { 3, 5, 3 }, new[] { (int)T.Get(lists[0], "itemCnt"), (int)T.Get(lists[1], "itemCnt"), (int)T.Get(lists[2], "itemCnt") });
			ArrayList disp = (ArrayList)T.Get(f, "dispAry");
			Assert.Equal(-1, ((IDisp)disp[0]).GetID());	//次へ
			Assert.Equal("はじめに", T.Get(T.Get(f, "uFixHL"), "title"));
		}
	}

	[Fact]
	public void ListWithNoItemsStillDrawsItsHead() {
		using (SForm f = T.NewForm()) {
			UItemList docs = ((UControl[])T.Get(f, "uilAry"))[2] as UItemList;
			T.Press(docs, new Point(20, 10));		//＋で開く
			docs.ItemUpdate(0);
			// ToArgb compares the colour values alone, because Color equality also compares names.
			Assert.Equal(docs.BackColor.ToArgb(), T.Shown(docs).GetPixel(docs.Width - 10, docs.Height / 2).ToArgb());
		}
	}
}
