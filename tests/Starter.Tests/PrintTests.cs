/*
 * Prints through PrintAll onto 850x1100 bitmaps. Before each run, pSet is set and printMode is
 * reset to -1 by reflection. Dark counts the dark pixels in a rectangle. Pages calls PrintAll
 * while HasMorePages stays true, with a cap of ten calls. The tests check that an entered name
 * darkens its place, and that a missing picture, a page range and a number of copies change the
 * page count.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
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
		// Both bounds cover the whole bitmap.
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
			// printMode is reset because the first run went through PrintAll with it.
			T.Set(f, "printMode", -1);
			Bitmap page = new Bitmap(850, 1100);
			PrintPageEventArgs e = Page(page);
			T.Call(f, "PrintAll", null, e);

			Rectangle name = new Rectangle(150, 150, 300, 24);		//書類0の法人名
			Assert.Equal(0, Dark(blank, name));
			// The blank page has no dark pixels there, so more than 20 means the name was drawn.
			Assert.True(Dark(page, name) > 20);
			Assert.True(e.HasMorePages);
		}
	}

	// Pages that one print of all used documents gives.
	static int Pages(SForm f, PrinterSettings ps) {
		T.Set(f, "pSet", ps);
		T.Set(f, "printMode", -1);
		int n = 0;
		PrintPageEventArgs e;
		do {
			e = Page(new Bitmap(850, 1100));
			T.Call(f, "PrintAll", null, e);
			n++;
		} while (e.HasMorePages && n < 10);
		// A cancelled run counts as no pages.
		return e.Cancel ? 0 : n;
	}

	[Fact]
	public void EachCopyPrintsOnlyTheUsedDocumentsInTheRange() {
		using (SForm f = T.NewForm()) {
			string dir = Path.Combine(Path.GetTempPath(), "starter-pic") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dir);
			// With houjin.jpg absent from the folder, only documents 1 and 2 print, which gives 2
			// pages.
			File.Delete(dir + "houjin.jpg");			//書類0の画像がない
			foreach (string n in new[] { "aoiro.jpg", "kazei.jpg" }) File.Copy(Path.Combine(T.DIR, "pic", n), dir + n, true);
			T.Set(typeof(SForm), "PICFRD", dir);
			try {
				Assert.Equal(2, Pages(f, new PrinterSettings()));
			} finally {
				// PICFRD is static, so it is restored in finally for the tests that follow.
				T.Set(typeof(SForm), "PICFRD", T.DIR + "pic" + Path.DirectorySeparatorChar);
			}
			PrinterSettings ps = new PrinterSettings { PrintRange = PrintRange.SomePages, FromPage = 2, ToPage = 3, Copies = 2, Collate = true };
			// Pages 2 to 3 in 2 copies gives 2 × 2 = 4 pages.
			Assert.Equal(4, Pages(f, ps));			//書類1・2を2部
			ps.FromPage = 5;
			ps.ToPage = 6;
			// A range of 5 to 6 gives an error box and a cancelled run, so Pages returns 0.
			Assert.Equal("印刷範囲指定エラー", T.CloseBoxes(() => Assert.Equal(0, Pages(f, ps))));
		}
	}
}
