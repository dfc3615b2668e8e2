using System.Drawing;
using System.Drawing.Printing;
using Starter;
using Xunit;

public class PrintTests {
	static int Dark(Bitmap b, Rectangle r) {
		int n = 0;
		for (int x = r.Left; x < r.Right; x++)
			for (int y = r.Top; y < r.Bottom; y++)
				if (b.GetPixel(x, y).GetBrightness() < 0.5f) n++;
		return n;
	}

	static PrintPageEventArgs Page(Bitmap b) {
		Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
		return new PrintPageEventArgs(Graphics.FromImage(b), r, r, new PageSettings());
	}

	[Fact]
	public void PrintedPageHoldsTheEnteredValues() {
		using (SForm f = T.NewForm()) {
			T.Set(f, "pSet", new PrinterSettings());
			T.Set(f, "printMode", -1);
			Bitmap blank = new Bitmap(850, 1100);
			T.Call(f, "PrintAll", null, Page(blank));

			T.Call(f, "SetComIn", 4, "株式会社テスト");
			T.Set(f, "printMode", -1);
			Bitmap page = new Bitmap(850, 1100);
			PrintPageEventArgs e = Page(page);
			T.Call(f, "PrintAll", null, e);

			Rectangle name = new Rectangle(150, 150, 300, 24);		//書類0の法人名
			Assert.Equal(0, Dark(blank, name));
			Assert.True(Dark(page, name) > 20);
			Assert.True(e.HasMorePages);
		}
	}
}
