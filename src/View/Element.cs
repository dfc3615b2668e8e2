/*
 * Stores per-element display data for the view layer. VColorSet is a jagged color table indexed by
 * a CKEY row and a short column, and it grows on demand. VSetting and VRect keep strings and ints
 * in a Hashtable keyed by short index, and VSetting also holds four fonts. Because these are
 * structs holding reference fields, a copied value shares its Hashtable and arrays with the
 * original.
 */
using System;
using System.Collections;
using System.Drawing;

namespace View {
	[Serializable]
	struct VColorSet {
		/// <summary>
		/// Each entry gives the starting length of the matching row that the constructor allocates
		/// for each CKEY below MAX.
		/// </summary>
		static readonly int[] CMAXARY = new int[]{ 3,6,4,6,6,5 };
		Color[][] colorAry;
		public VColorSet(int id) {
			int i;
			colorAry = new Color[(int)CKEY.MAX][];
			for (i = 0; i < (int)CKEY.MAX ; i++ )
				colorAry[i] = new Color[CMAXARY[i]];
		}
		/// <summary>
		/// Resize runs first, so any key or index at or beyond the current bounds is readable. An
		/// unset (empty) slot reads as White, while slots created by Resize hold Gray.
		/// </summary>
		public Color GetColor ( CKEY key,short cKey ) {
			Resize( key,cKey );
			Color c = colorAry[(int)key][cKey];
			if ( c.IsEmpty )
				return Color.White;
			return c;
		}
		public void SetColor ( CKEY key, short cKey, Color c ) {
			Resize( key, cKey );
			colorAry[(int)key][cKey] = c;
		}
		/// <summary>
		/// Grows the outer array so row (short)key exists, giving each new row one Gray entry. Then
		/// it grows that row so index cKey exists, filling the added slots with Gray. For example,
		/// with a row of length 3 and cKey 5, the row becomes length 6 and slots 3 to 5 turn Gray.
		/// </summary>
		void Resize ( CKEY key, short cKey ) {
				short ck = (short)key;
				int oldLen = colorAry.Length;
				if ( ck >= oldLen ) {
					Array.Resize( ref colorAry, ck + 1 );
					for ( int i = oldLen; i <= ck; i++ ) {
						colorAry[i] = new Color[1];
						colorAry[i][0] = Color.Gray;
					}
				}
				int oldCount = colorAry[ck].Length;
				if ( cKey >= oldCount ) {
					Array.Resize( ref colorAry[ck], cKey + 1 );
					for ( int i = oldCount; i <= cKey;i++ )
						colorAry[ck][i] = Color.Gray;
				}
		}
	}
	/// <summary>
	/// Strings and ints share one table, so SetInt and SetString on the same index overwrite each
	/// other.
	/// </summary>
	[Serializable]
	struct VSetting : IItem {
		Hashtable strHash;
		Font[] fontAry;
		public ValueType vcSet ;
		void InitFont ( ) {
			fontAry = new Font [ 4 ];
			for ( int i = 0 ; i < 4 ; i++ ) 
				fontAry[i] = new System.Drawing.Font( FontFamily.GenericSerif, 9f );	
		}
		public VSetting(int id) : this() {
			strHash = new Hashtable();
			InitFont( );
		}
		public Font GetFont ( short i ) {
			if ( fontAry == null||fontAry.Length<4 )
				InitFont ( );
			return fontAry[i];
		}
		public void SetFont ( short i,Font f ) {
			if ( fontAry == null || fontAry.Length<4 )
				InitFont( );
			fontAry[i] = f;
		}
		public short GetType(){return (short)ModeType.SET;}
		public int GetID(){return 0;}
		public void SetString( string v,short ind ){
			if( strHash.ContainsKey(ind) )
				strHash[ind]=v;
			else
				strHash.Add ( ind,v );
		}
		public string GetString ( short ind ) {
			if(!strHash.ContainsKey(ind)||strHash[ind]==null )
				return "";
			return strHash[ind].ToString();
		}
		public void SetInt( int v,short ind ){
			if( strHash.ContainsKey(ind) )
				strHash[ind]=v;
			else
				strHash.Add ( ind,v );
		}
		/// <summary>
		/// Returns -1 when the index is missing or null, or when the stored value is not an int,
		/// since the failed cast is caught.
		/// </summary>
		public int  GetInt ( short ind ) {
			try {
				if ( strHash.ContainsKey ( ind ) && strHash[ind] != null )
					return (int)strHash[ind];
			}
			catch ( Exception ) {}
			return (int)-1;
		}
	}
	struct VRect : IDisp {
		int	ID;
		Rectangle rect;
		Hashtable strHash;
		int disp;
		short mode;
		public VRect( Rectangle r,int id,ModeType m ) : this() {
			ID = id; rect = r; mode =(short)m; strHash = new Hashtable();
		}
		public short GetType(){ return mode; }
		public int GetID(){ return ID; }
		public void SetString( string v,short ind){
			if( strHash.ContainsKey(ind) )
				strHash[ind]=v;
			else
				strHash.Add ( ind,v );
		}
		public string GetString ( short ind ) {
			if(!strHash.ContainsKey(ind)||strHash[ind]==null )
				return "";
			return strHash[ind].ToString();
		}
		/// <summary>
		/// The index is ignored: every index reads and writes the one disp value.
		/// </summary>
		public void SetInt( int v,short ind ){
			disp = v;
		}
		public int  GetInt ( short ind ) {
			return disp;
		}
		public void SetRect ( Rectangle r ) {
			rect = r;
		}
		public Rectangle GetRect ( ) {
			return rect;
		}

	}

}
