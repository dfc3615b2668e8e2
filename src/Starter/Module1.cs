namespace Starter {
	// 基礎入力画面の配置定数
	internal static class Module1 {
		public const int cm = 24;		//見出しから入力欄まで
		public const int ck = 40;		//入力欄から次の見出しまで
		public const int co = 6;		//選択済みの答えの点の内側余白
		public const int bx = 200;		//税務署・役所名
		public const int bv = 80;		//郵便番号
		public const int bt = 40;		//年月日の各欄
		public const int br = 60;		//電話番号の各欄
		public const int ca = 500;		//事業目的
		public const int cc = 300;		//法人名
		public const int cf = 200;		//氏名
		public const int ci = 450;		//住所
	}

	// IDispの種類：TXT～EFLはVFileSet.dispAryの添字、INI以降は画面上のVRect
	internal enum Disp { TXT, SLC, CHK, EFL, INI, COND, EXPBTN }
}
