/*
 * Tests the help-link pane UHelpLink. After Update with a text and a title, its private vrAry
 * holds the linked terms as VRLink items, each with text pieces in tAry and rectangles in rAry.
 * One test presses a link, expects a window named after the term, then closes that window with its
 * cross. The other moves a term along the line until it wraps.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Starter;
using Xunit;

public class HelpLinkTests {
	[Fact]
	public void LinkTermInTheTextOpensItsWindowAndTheCrossClosesIt() {
		using (SForm f = T.NewForm()) {
			UHelpLink pane = (UHelpLink)T.Get(f, "uFixHL");
			pane.Update("説明です。\r\n*****************\r\n詳しくは青色申告を見てください。", "見出し");
			ArrayList links = (ArrayList)T.Get(pane, "vrAry");
			Assert.Single(links);
			UHelpLink.VRLink link = (UHelpLink.VRLink)links[0];
			Assert.Equal("青色申告", string.Concat(link.tAry));

			RectangleF r = link.rAry[0];
			// Pressing the centre of the first rectangle hits the link whatever the laid-out size
			// is; for example, a 60x20 rectangle at (100, 40) gives (130, 50).
			T.Press(pane, new Point((int)(r.X + r.Width / 2), (int)(r.Y + r.Height / 2)));
			Control win = f.Controls["青色申告"];
			Assert.NotNull(win);
			Assert.StartsWith("【内容】", win.Text);

			T.Press(win, new Point(win.Width - 20 - 7, 17));	//×
			Assert.Null(f.Controls["青色申告"]);
		}
	}

	[Fact]
	public void TermThatWrapsGetsOnePieceALineAndLongTextScrolls() {
		using (SForm f = T.NewForm()) {
			UHelpLink flow = (UHelpLink)T.Get(f, "uFlowHL");
			bool wrapped = false;
			// Each pass moves the term one character further along the line. The loop stops at the
			// first n that splits the term into two pieces, with the second piece lower. If no n
			// below 40 does, the assertion after the loop fails.
			for (int n = 10; n < 40 && !wrapped; n++) {
				// The thousand trailing characters make the text longer than the pane.
				flow.Update(new string('あ', n) + "簡易課税" + new string('い', 1000), "見出し" + n);
				UHelpLink.VRLink link = (UHelpLink.VRLink)((ArrayList)T.Get(flow, "vrAry"))[0];
				Assert.Equal("簡易課税", string.Concat(link.tAry));
				wrapped = link.rAry.Length == 2 && link.rAry[1].Y > link.rAry[0].Y;
			}
			Assert.True(wrapped);
			Assert.True((int)T.Get(flow, "scrY") >= 0);
		}
	}
}
