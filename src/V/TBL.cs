/*
 * Defines serializable value types for several kinds of items and their display counterparts, each
 * keeping text per index in a Hashtable, plus a helper that tracks per-condition answer flags and
 * a container that hands out free IDs. The item and display structs share one pattern: SetString
 * inserts or replaces the text under a short index, and GetString returns an empty string when
 * that index is absent or holds null. The types implementing ICond route CheckCond to FC.Check,
 * which keeps one BitArray per condition key in the struct's condHash; VExpItem instead stores a
 * single int per condition. VComSet keeps one OrderedDictionary per mode plus a separate one for
 * links, and GetID scans the chosen dictionary for the first unused key. Because the tables are
 * reference fields, copies of a struct share the same tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace V {
  class FC {
    /// <summary>
    /// Toggles or reads the flag for answer ans under condition cd: with ch true the flag is
    /// flipped, or created already set, and the new state is returned; with ch false it is only
    /// read. Example on an empty table: Check(h,5,3,true) creates a 4-bit array with bit 3 set and
    /// returns true, and repeating the call flips bit 3 off and returns false.
    /// </summary>
    public static bool Check(Hashtable hash,int cd,int ans,bool ch){
      var ba=hash;
      BitArray b;
      var f=false;
      if(ba.ContainsKey(cd)){
        b=(BitArray)ba[cd];
        // An index past the current end grows the array to ans+1 bits, and the new bit takes ch
        // directly instead of being toggled. The bits between the old end and ans are cleared. For
        // example, with length 4, ans 6 and ch false, the length becomes 7 and false is returned.
        if(b.Length<=ans){
          var tmp=b.Length;
          b.Length=ans+1;
          b[ans]=ch;
          for(var i=tmp;i<ans;i++){
            b[i]=f;
          }
          return ch;
        }else{
          // Within the array, ch true inverts the stored bit; in both cases the stored value is
          // the result.
          if(ch){
            b[ans]=b[ans]?f:true;
          }
          return b[ans];
        }
      }else{
        // An unknown condition is recorded only when ch is true; reading an unknown condition
        // returns false and leaves the table unchanged.
        if(ch){
          b=new BitArray(ans+1);
          b.Set(ans,true);
          ba.Add(cd,b);
        }
        return ch;
      }
    }
  }
  [Serializable]
  internal struct VInItem:IItem,ICond {
    int ID;
    /// <summary>
    /// Keys are boxed shorts, so a lookup must also pass a short to find an entry.
    /// </summary>
    Hashtable strHash;
    /// <summary>
    /// Maps each condition key to a BitArray managed by FC.Check.
    /// </summary>
    Hashtable condHash;
    /// <summary>
    /// The tables are created only here; a default-constructed instance has null tables, so
    /// SetString or CheckCond on it would throw.
    /// </summary>
    public VInItem(int id){
      ID=id;
      strHash=new Hashtable();
      condHash=new Hashtable();
    }
    /// <summary>
    /// This hides object.GetType() and returns the item's kind as a ModeType.
    /// </summary>
    public short GetType(){return (short)ModeType.INPUT;}
    public int GetID(){return ID;}
    /// <summary>
    /// Storing null here is allowed, and GetString then reports an empty string for that index.
    /// </summary>
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
    public bool CheckCond(int cond,int ans,bool change){
      return FC.Check(condHash,cond,ans,change);
    }
  }
  [Serializable]
  internal struct VSelItem:IItem {
    int ID;
    Hashtable strHash;
    public VSelItem(int id){
      ID=id;
      strHash=new Hashtable();
    }
    public short GetType(){return (short)ModeType.SELECT;}
    public int GetID(){return ID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
  }
  [Serializable]
  internal struct VChkItem:IItem,ICond {
    int ID;
    Hashtable strHash;
    Hashtable condHash;
    public VChkItem(int id){
      ID=id;
      strHash=new Hashtable();
      condHash=new Hashtable();
    }
    public short GetType(){return (short)ModeType.CHECK;}
    public int GetID(){return ID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
    public bool CheckCond(int cond,int ans,bool change){
      return FC.Check(condHash,cond,ans,change);
    }
  }
  [Serializable]
  internal struct VExpItem:IItem,ICond {
    int ID;
    Hashtable strHash;
    Hashtable condHash;
    public VExpItem(int id){
      ID=id;
      strHash=new Hashtable();
      condHash=new Hashtable();
    }
    public short GetType(){return (short)ModeType.EXP;}
    public int GetID(){return ID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
    /// <summary>
    /// Keeps one int per condition. The first call with change true stores ans^2 and returns false,
    /// and later calls never update that stored value.
    /// </summary>
    public bool CheckCond(int cond,int ans,bool change){
      if(condHash.ContainsKey(cond)){
        var tmp=(int)condHash[cond];
        // When the bits of ans^2 do not overlap the stored value, change is returned; otherwise
        // control falls through and the negation of change is returned. Example: with 3 stored
        // (from ans 1), CheckCond(c,1,false) gives 3&3=3, so the result is true. With ans 2, ans^2
        // is 0, so the result is always change.
        if(((ans^2)&tmp)==0){
          return change;//スイッチOFFだった+変更かつDIFFじゃないよ
        }
      }else{
        if(change){//スイッチOFFだった+変更(初回)
          condHash.Add(cond,ans^2);
        }
      }
      // Reached on an overlap or on an unknown condition; reading an unknown condition with change
      // false yields true.
      return (change)?false:true;//ONなら出力
    }
  }
  //リンク終端用
  [Serializable]
  internal struct VhLink:IItem {
    int ID;
    Hashtable strHash;
    public VhLink(int id){
      ID=id;
      strHash=new Hashtable();
    }
    public short GetType(){return (short)ModeType.HLNK;}
    public int GetID(){return ID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
  }
  [Serializable]
  internal struct VCondQA:IItem,ICond {
    int ID;
    Hashtable strHash;
    Hashtable condHash;
    /// <summary>
    /// Public list created empty; nothing in this struct reads or writes it.
    /// </summary>
    public ArrayList ansAry;
    public VCondQA(int id){
      ID=id;
      strHash=new Hashtable();
      ansAry=new ArrayList();
      condHash=new Hashtable();
    }
    public short GetType(){return (short)ModeType.COND;}
    public int GetID(){return ID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){}
    public int GetInt(short ind){
      return 0;
    }
    public bool CheckCond(int cond,int ans,bool change){
      return FC.Check(condHash,cond,ans,change);
    }
  }
	[Serializable]
	internal struct VComSet {
    public System.Collections.Specialized.OrderedDictionary[] dicAry;
    public System.Collections.Specialized.OrderedDictionary hlnkDic;
    /// <summary>
    /// max must exceed every non-link mode passed to GetID, because ModeType.HLNK uses hlnkDic
    /// instead of dicAry.
    /// </summary>
    public VComSet(short max){
      // Each mode slot gets its own empty dictionary, so GetID can index any slot below max
      // without a null check.
      dicAry=new System.Collections.Specialized.OrderedDictionary[max];
      for(short i=0;i<max;i++){
        dicAry[i]=new System.Collections.Specialized.OrderedDictionary();
      }
      hlnkDic=new System.Collections.Specialized.OrderedDictionary();
    }
    /// <summary>
    /// Returns the lowest non-negative integer not yet used as a key, scanning 0, 1, 2 and so on in
    /// order. For example, keys {0,1,3} give 2, and keys {1,2} give 0 because 0 is free. Keys are
    /// compared as boxed int, so entries keyed by another numeric type would not be found.
    /// </summary>
    public int GetID(short mode){
      int ret=0;
      System.Collections.Specialized.OrderedDictionary targ;
      if(mode!=(short)ModeType.HLNK){
        // mode indexes the array directly, so a negative value, or one at or beyond the size given
        // to the constructor, throws IndexOutOfRangeException.
        targ=dicAry[mode];
        if(targ.Contains(0)){
  			  do{
  				  ret++;
  			  }while(targ.Contains(ret));
        }
      }else{//mode:リンク
        // Links are keyed by a fixed text prefix followed by a number. The same first-gap scan
        // finds the lowest number whose key is absent; hcnt only mirrors ret to build each key.
        targ=hlnkDic;
        var hcnt=0;
        if(targ.Contains("新規作成"+hcnt.ToString())){
  			  do{
  				  ret++;hcnt=ret;
  			  }while(targ.Contains("新規作成"+hcnt.ToString()));
        }
      }
      return ret;
    }
	}
  [Serializable]
  internal struct VInDisp:IDisp {
    int inID;
    System.Drawing.Rectangle rect;
    Hashtable strHash;
    int disp;
    /// <summary>
    /// Chaining to this() zeroes rect and disp before inID and strHash are set, so a new display
    /// starts with an empty rectangle and disp 0.
    /// </summary>
    public VInDisp(int id):this(){
      inID=id;
      strHash=new Hashtable();
    }
    /// <summary>
    /// Returns a plain numeric code, whereas the item structs return a ModeType value.
    /// </summary>
    public short GetType(){return 0;}
    public int GetID(){return inID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    /// <summary>
    /// The index is ignored: one int is kept per display, and GetInt returns it whatever index is
    /// passed.
    /// </summary>
    public void SetInt(int v,short ind){disp=v;}
    public int GetInt(short ind){
      return disp;
    }
    public void SetRect(System.Drawing.Rectangle r){rect=r;}
    public System.Drawing.Rectangle GetRect(){return rect;}
  }
  [Serializable]
  internal struct VSelDisp:IDisp,ICond {
    int selID;
    System.Drawing.Rectangle rect;
    Hashtable strHash;
    int disp;
    Hashtable condHash;
    /// <summary>
    /// Besides text and layout, this display keeps a condition table driven by FC.Check, created
    /// here together with the text table.
    /// </summary>
    public VSelDisp(int sId):this(){
      selID=sId;
      strHash=new Hashtable();
      condHash=new Hashtable();
    }
    public short GetType(){return 1;}
    public int GetID(){return selID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){disp=v;}
    public int GetInt(short ind){
      return disp;
    }
    public void SetRect(System.Drawing.Rectangle r){rect=r;}
    public System.Drawing.Rectangle GetRect(){return rect;}
    public bool CheckCond(int cond,int ans,bool change){
      return FC.Check(condHash,cond,ans,change);
    }
  }
  [Serializable]
  internal struct VChkDisp:IDisp {
    int chkID;
    System.Drawing.Rectangle rect;
    Hashtable strHash;
    int disp;
    /// <summary>
    /// Same layout as the other displays; only the returned type code differs.
    /// </summary>
    public VChkDisp(int id):this(){
      chkID=id;
      strHash=new Hashtable();
    }
    public short GetType(){return 2;}
    public int GetID(){return chkID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){disp=v;}
    public int GetInt(short ind){
      return disp;
    }
    public void SetRect(System.Drawing.Rectangle r){rect=r;}
    public System.Drawing.Rectangle GetRect(){return rect;}
  }
  [Serializable]
  internal struct VExpDisp:IDisp {
    int expID;
    System.Drawing.Rectangle rect;
    Hashtable strHash;
    int disp;
    /// <summary>
    /// As with the other displays, chaining to this() leaves rect empty and disp 0 until SetRect
    /// and SetInt are called.
    /// </summary>
    public VExpDisp(int id):this(){
      expID=id;
      strHash=new Hashtable();
    }
    public short GetType(){return 3;}
    public int GetID(){return expID;}
    public void SetString(string v,short ind){
      if(strHash.ContainsKey(ind)){
        strHash[ind]=v;
      }else{
        strHash.Add(ind,v);
      }
    }
    public string GetString(short ind){
      if(!strHash.ContainsKey(ind)||strHash[ind]==null){return "";}
      return strHash[ind].ToString();
    }
    public void SetInt(int v,short ind){disp=v;}
    public int GetInt(short ind){
      return disp;
    }
    public void SetRect(System.Drawing.Rectangle r){rect=r;}
    public System.Drawing.Rectangle GetRect(){return rect;}
  }
}
