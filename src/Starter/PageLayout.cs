/*
 * Holds the shared layout numbers for the basic-input and question screens, and the Disp kinds
 * that tell the four per-document display lists apart from the rectangles placed on screen; SForm
 * casts these kinds to ModeType when it builds its VRects.
 */
namespace Starter {
	// 基礎入力画面と質問画面の配置定数
	internal static class PageLayout {
		public const int LabelToInput = 24;		//見出しから入力欄まで
		public const int InputToLabel = 40;		//入力欄から次の見出しまで
		public const int DotInset = 6;		//選択済みの答えの点の内側余白
		public const int OfficeWidth = 200;		//税務署・役所名
		public const int PostalWidth = 80;		//郵便番号
		public const int DateWidth = 40;		//年月日の各欄
		public const int PhoneWidth = 60;		//電話番号の各欄
		public const int PurposeWidth = 500;		//事業目的
		public const int CompanyWidth = 300;		//法人名
		public const int PersonWidth = 200;		//氏名
		public const int AddressWidth = 450;		//住所
	}

	// IDispの種類：TXT～EFLはVFileSet.dispAryの添字、INI以降は画面上のVRect
	internal enum Disp { TXT, SLC, CHK, EFL, INI, COND, EXPBTN }
}
