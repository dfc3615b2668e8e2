/*
 * Shared types for the controls: action codes, the DGet and DSend callbacks with their parameter
 * structs, and enums for item kinds, property keys and colour slots. DSend reports a bool, and
 * DGet returns a plain object the caller must cast.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// 基本ワーク
public enum ActCode { ADD,
				DEC,
				DEL,
				DROP,
				SEL,
				KEY,
				NEW,
				CND,
				CLS,
				FCS
}

/// <summary>
/// Both callbacks take a ValueType, so a GetParam or SendParam is boxed into a copy. Changes the
/// callee makes to it are not seen in the caller's variable.
/// </summary>
public delegate object DGet(ValueType gp);
public delegate bool DSend(ValueType sp);

/// <summary>
/// Mirrors SendParam's item, cond, mode and data fields but chooses what to fetch with a GetCode.
/// </summary>
public struct GetParam{
	public GetCode get;
	public int item;
	public int cond;
	public short mode;
	public System.Object data;
}
public struct SendParam{
	/// <summary>
	/// One struct carries an action code, a display code, a rectangle and a Graphics, so both kinds
	/// of SendCode share this shape.
	/// </summary>
	public SendCode send;
	public DispCode disp;

	public ActCode act;
	public int item;
	public int cond;
	public short mode;

	public Rectangle rect;
	public Graphics g;

	public System.Object data;
}
public struct ChangeUnit{
	public int item;
    public int cond;
	public string text;
	public System.Object data;
}

// *****************************************
// *****************************************
// 実行時確定属性Object
// *****************************************
// *****************************************

enum ModeType {INPUT, SELECT, CHECK, EXP,
						COND, FILE,
						HLNK,
						MAX,
						DIN, DSEL, DCHK, DEXP,
						SET}
public enum SendCode {ACT,DISP}
public enum DispCode {ITM, ADDBTN, BDR}
public enum GetCode {TB, CLB}

// *****************************************
// *****************************************
// 通常と思われる内容
// *****************************************
// *****************************************
// 項目ToObject
interface IItem{

	int GetID();
	short GetType();

	void SetString(string value, short select);
	string GetString(short select);

	void SetInt(int value, short select);
	int GetInt(short select);
}
interface IDisp : IItem{

	void SetRect(Rectangle r);
	Rectangle GetRect();
}
// *********
// キー  int値は int型で認識
// (packageで使用)定数 文字列は String
// (processingで使用)列挙型
// *********
enum IK_EXP { TL,
				EXP }
enum IK_CND { TL, Q, A, EXP }

enum IK_IN { NM, EXP, EXM }

enum IK_CHK { NM, EXP, MAX }

enum IK_SEL { NM,
				SEL }

enum IK_FIL { TL, EXP, PATH }

enum IK_HLNK { NM, ITEM, MEL, DEM, WAY }

// *********
// 設定系Key
// *********

enum SK_SET { INFILE }

// *********
// Disp系Key
// *******
enum DK_EXP {	UNQ }
enum DK_IN { DISP }
enum DK_CHK { MRK }
enum DK_SEL { DISP }

// *****
// 反映処理
interface IInput{
	/// <summary>
	/// Keys and values are plain objects, and SetValue reports its outcome through the returned
	/// bool.
	/// </summary>
	object GetValue(object key);
	bool SetValue(object key, object value);
}

// *****************************************
// *****************************************
// ラベル用内容
// *****************************************
// *****************************************
public interface ICond {

	/// <summary>
	/// Takes a condition index, an answer and a change flag, and answers with a bool.
	/// </summary>
	bool CheckCond(int cond, int ans, bool change);
}
// *********
// 式用 描画情報保持
enum ETInput { OPEN, PRE, NEXT, MAX1, MAX2, MAX3 };
// *********

enum CKEY {FORM, MODE, IL, KHL, FHL, DISP, MAX}
// フォームタイプ
enum CK_FORM {BACK, PLIN, PLIL, MAX}
// 入力タイプ
enum CK_IL {ITM, FCS, SEL, DWN, MAX}

// 直接モード
enum CK_MODE {CND_FR, CND_BC, CIN_FR, CIN_BC, FIL_FR, FIL_BC, MAX}

// 表示まわり
enum CK_DISP {SEL, SELFCS, CHK, CHKFCS, EXP}


// ハイライト系
enum CK_HL {BCK, WAKU, BOX, SPL, SBAR, SBTN, MAX}
