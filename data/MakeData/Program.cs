// Generator of the program's data files: data/data.bin (the VComSet that SForm.InitData reads,
// written with BinaryFormatter from the program's own V structs) and one blank picture
// pic/<name>.jpg per document. Usage: MakeData.exe <folder of Starter.exe> [more folders]
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Starter;
using V;

/// <summary>
/// Builds one VComSet in memory with the four Add methods, then writes that same set and the blank
/// pictures into every folder given on the command line; with no arguments nothing is written.
/// </summary>
static class MakeData {
	/// <summary>
	/// Separator line placed between the body of an explanation and its trailing reference note.
	/// </summary>
	const string SP = "\r\n*****************\r\n";

	static void Main(string[] args) {
		// Every entry is added before the folder loop, so each target folder receives identical
		// data.
		VComSet cs = new VComSet((short)ModeType.HLNK);
		AddInputs(cs);
		AddConds(cs);
		AddFiles(cs);
		AddLinks(cs);
		foreach (string dir in args) {
			// CreateDirectory does nothing when the folder already exists, and FileMode.Create
			// overwrites an earlier data.bin, so running again refreshes the files.
			Directory.CreateDirectory(Path.Combine(dir, "data"));
			Directory.CreateDirectory(Path.Combine(dir, "pic"));
			using (Stream st = new FileStream(Path.Combine(dir, "data", "data.bin"), FileMode.Create)) {
				new BinaryFormatter().Serialize(st, cs);
			}
			// One page picture per document entry, named by the document's IK_FIL.PATH string plus
			// ".jpg"; SForm sizes its page panel to the picture, so the rectangles given in
			// AddFiles are pixels on this page.
			foreach (IItem f in cs.dicAry[(int)ModeType.FILE].Values) {
				using (Bitmap b = new Bitmap(794, 1123)) {
					b.SetResolution(96, 96);
					using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.White);
					b.Save(Path.Combine(dir, "pic", f.GetString((short)IK_FIL.PATH) + ".jpg"), ImageFormat.Jpeg);
				}
			}
		}
	}

	/// <summary>
	/// Stores the strings in slots 0, 1, 2… in argument order, then adds the item under key;
	/// IDictionary.Add throws on a key already present, so each ID or word may be put only once.
	/// </summary>
	static void Put(IDictionary dic, object key, IItem item, params string[] str) {
		for (short i = 0; i < str.Length; i++) item.SetString(str[i], i);
		dic.Add(key, item);
	}

	// 基礎入力項目：入力画面が描く欄 0..48 の名前と説明
	static void AddInputs(VComSet cs) {
		// A name's position in this array is its field ID, so entry 4 is 法人名, 12 is 納税地の住所 and 30
		// is 資本金; AddFiles refers to fields by these numbers.
		string[] nm = {
			"提出年", "提出月", "提出日", "所轄の税務署", "法人名", "法人名(カタカナ)",
			"本店の郵便番号", "本店の住所", "本店の電話(市外局番)", "本店の電話(市内局番)", "本店の電話(番号)",
			"納税地の郵便番号", "納税地の住所", "納税地の電話(市外局番)", "納税地の電話(市内局番)", "納税地の電話(番号)",
			"代表者氏名", "代表者氏名(カタカナ)", "代表者の郵便番号", "代表者の住所",
			"代表者の電話(市外局番)", "代表者の電話(市内局番)", "代表者の電話(番号)",
			"設立年", "設立月", "設立日", "事業年度(自)月", "事業年度(自)日", "事業年度(至)月", "事業年度(至)日",
			"資本金", "新設法人の開始年", "新設法人の開始月", "新設法人の開始日",
			"事業目的(定款等)", "事業目的(現に営むもの)", "事業開始年", "事業開始月", "事業開始日",
			"一期目の末日の年", "一期目の末日の月", "一期目の末日の日",
			"法人名(ひらがな)", "代表者氏名(ひらがな)", "納税地の住所(フリガナ)", "本店の住所(フリガナ)",
			"代表者の住所(フリガナ)", "都道府県税事務所", "市町村役場" };
		IDictionary d = cs.dicAry[(int)ModeType.INPUT];
		for (int id = 0; id < nm.Length; id++) {
			// Default explanation for each field; the two lines below replace it for capital (ID
			// 30) and for the tax-place postcode and address (IDs 11 and 12).
			string exp = nm[id] + "を入力してください。年は平成の年数、月日は数字で入力します。";
			if (id == 30) exp = "資本金の額を円で入力してください。" + SP + "資本金が1,000万円以上の法人は、設立の事業年度から消費税の課税事業者になります。";
			if (id == 11 || id == 12) exp = nm[id] + "を入力してください。納税地は通常、本店の所在地です。青色申告の申請書にも記載します。";
			// Slot 0 holds the name shown in lists, slot 1 the explanation.
			Put(d, id, new VInItem(id), nm[id], exp);
		}
	}

	// 使用書類選択の質問（IDは一覧の順番）
	static void AddConds(VComSet cs) {
		IDictionary d = cs.dicAry[(int)ModeType.COND];
		// Answers are one string with one answer per line; answer 0 is the first line, so "選択する"
		// is answer 0 and "選択しない" answer 1.
		Put(d, 0, new VCondQA(0), "消費税の課税事業者", "消費税の課税事業者を選択しますか？", "選択する\r\n選択しない",
			"資本金が1,000万円未満の新設法人は、原則として設立から2年間は消費税の免税事業者です。" +
			"設備投資などで消費税の還付を受けたい場合は、課税事業者を選択します。" + SP + "【参考】消法9④");
		// Question 1 carries a condition on question 0, so the question list greys it and Next
		// passes over it when question 0 has answer 1.
		VCondQA q = new VCondQA(1);
		q.CheckCond(0, 0, true);	//課税事業者を選択したときだけ
		Put(d, 1, q, "簡易課税制度", "簡易課税制度を選択しますか？", "選択する\r\n選択しない",
			"課税事業者を選択した場合に、売上に係る消費税からみなし仕入率で納付税額を計算する簡易課税を選べます。" + SP + "【参考】消法37①");
		Put(d, 2, new VCondQA(2), "青色申告", "青色申告の承認を申請しますか？", "申請する\r\n申請しない",
			"青色申告を選ぶと、欠損金の繰越控除などの特典を受けられます。" + SP + "【参考】法122①");
	}

	/// <summary>
	/// Places a display at (x, y, w, h) on the page; tate puts "1" in slot 0, which BasePrint reads
	/// as a non-empty flag: a tick instead of a circle for checks, and true passed to DispString
	/// for text.
	/// </summary>
	static IDisp Disp(IDisp d, int x, int y, int w, int h, bool tate) {
		d.SetRect(new Rectangle(x, y, w, h));
		if (tate) d.SetString("1", 0);
		return d;
	}

	// 各種申請書・届出書と、その上の表示
	static void AddFiles(VComSet cs) {
		// Select lists: slot 0 is the label, slot 1 the choices one per line; VSelDisp(n) refers
		// to entry n.
		IDictionary sel = cs.dicAry[(int)ModeType.SELECT];
		Put(sel, 0, new VSelItem(0), "事業の種類", "製造業\r\n卸売業\r\n小売業\r\nサービス業");
		Put(sel, 1, new VSelItem(1), "帳簿組織", "総勘定元帳\r\n仕訳帳\r\n現金出納帳");
		// Explanation entries, opened by the VExpDisp with the same ID.
		IDictionary exp = cs.dicAry[(int)ModeType.EXP];
		Put(exp, 0, new VExpItem(0), "事業の種類", "主な事業の種類を選んでください。");
		Put(exp, 1, new VExpItem(1), "帳簿組織", "青色申告で備え付ける帳簿を選んでください。");
		Put(exp, 2, new VExpItem(2), "適用開始", "課税事業者となる課税期間の初日を記入します。");

		IDictionary d = cs.dicAry[(int)ModeType.FILE];
		// dispAry is indexed by the Disp kinds: 0 text fields, 1 selects, 2 checks, 3 explanation
		// marks; for example VInDisp(30) draws the capital value in a 150×24 box at (150, 230).
		VFileSet f = new VFileSet(0);
		f.dispAry[0].Add(Disp(new VInDisp(4), 150, 150, 300, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(7), 150, 190, 450, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(30), 150, 230, 150, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(23), 150, 270, 40, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(24), 210, 270, 40, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(25), 270, 270, 40, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(16), 700, 150, 30, 200, true));
		// Selected values are stored per document and by position in this list, so this is select
		// value 0 of document 0 even though document 2 also uses VSelDisp(0).
		f.dispAry[1].Add(Disp(new VSelDisp(0), 150, 320, 200, 24, false));
		// Check values are keyed by document and display ID, here "0:0" and "0:1".
		f.dispAry[2].Add(Disp(new VChkDisp(0), 150, 370, 20, 20, true));
		f.dispAry[2].Add(Disp(new VChkDisp(1), 250, 365, 40, 30, false));
		f.dispAry[3].Add(Disp(new VExpDisp(0), 360, 320, 24, 24, false));
		Put(d, 0, f, "法人設立届出書", "法人を設立したときに税務署へ提出します。資本金や事業の種類を記載します。", "houjin");

		f = new VFileSet(1);
		f.CheckCond(2, 0, true);	//青色申告を申請するときだけ
		f.dispAry[0].Add(Disp(new VInDisp(4), 150, 150, 300, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(12), 150, 190, 450, 24, false));
		f.dispAry[1].Add(Disp(new VSelDisp(1), 150, 240, 200, 24, false));
		f.dispAry[2].Add(Disp(new VChkDisp(2), 150, 290, 20, 20, true));
		f.dispAry[3].Add(Disp(new VExpDisp(1), 360, 240, 24, 24, false));
		Put(d, 1, f, "青色申告の承認申請書", "青色申告を始める事業年度の開始の日の前日までに提出します。", "aoiro");

		f = new VFileSet(2);
		f.CheckCond(0, 0, true);	//課税事業者を選択するときだけ
		f.dispAry[0].Add(Disp(new VInDisp(4), 150, 150, 300, 24, false));
		f.dispAry[0].Add(Disp(new VInDisp(31), 150, 190, 40, 24, false));
		f.dispAry[1].Add(Disp(new VSelDisp(0), 150, 240, 200, 24, false));
		f.dispAry[2].Add(Disp(new VChkDisp(3), 150, 290, 40, 30, false));
		f.dispAry[3].Add(Disp(new VExpDisp(2), 200, 190, 24, 24, false));
		Put(d, 2, f, "消費税課税事業者選択届出書", "課税事業者を選択する場合に、適用を受けようとする課税期間の初日の前日までに提出します。", "kazei");
	}

	// リンク語（キーは語句そのもの）：名前、内容、長所、短所、方法
	static void AddLinks(VComSet cs) {
		// An empty string fills each part that has no text, so every link item has all five slots
		// set.
		IDictionary d = cs.hlnkDic;
		Put(d, "青色申告", new VhLink(0), "青色申告", "帳簿を備え付けて記帳し、その記録に基づいて申告する制度です。",
			"欠損金の繰越控除や特別償却などの特典があります。", "複式簿記による記帳と帳簿の保存が必要です。",
			"「青色申告の承認申請書」を納税地の税務署へ提出します。");
		Put(d, "課税事業者", new VhLink(1), "課税事業者", "消費税を納める義務がある事業者です。",
			"仕入の消費税が多いときは還付を受けられます。", "選択すると2年間は免税事業者に戻れません。", "");
		Put(d, "資本金", new VhLink(2), "資本金", "株主が会社に出資した金額のうち、資本金とした額です。", "", "", "");
		Put(d, "簡易課税", new VhLink(3), "簡易課税", "売上の消費税にみなし仕入率を掛けて仕入の消費税とする計算方法です。",
			"計算が簡単です。", "還付は受けられません。", "「消費税簡易課税制度選択届出書」を提出します。");
	}
}
