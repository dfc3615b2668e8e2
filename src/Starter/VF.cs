/*
 * Serializable value types that hold form input keyed by arbitrary objects, condition answers
 * stored as bit arrays per condition number, and per-file strings, plus a binder that limits
 * deserialization to these types. The input types share one pattern: GetValue returns null for
 * unknown keys, and SetValue reports whether the stored value changed. VSelInput keeps a separate
 * table per file and switches between them with SetFile, so SetFile must run before any get or
 * set. VCondInput records one chosen answer per condition and can test another ICond against those
 * choices.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Windows.Forms;
using V;

namespace Starter 
{
	[Serializable]
	internal struct VInInput : IInput
	{
		private Hashtable vHash;
		/// <summary>
		/// The argument is unused. A struct created with default has a null table, so instances
		/// must come from this constructor.
		/// </summary>
		public VInInput(int i)
		{
			vHash = new Hashtable();
		}

		public object GetValue(object key)
		{
			if (vHash.Contains(key)) {
				return vHash[key];
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the stored value changes, and a first add counts as a change
		/// unless the value is the empty string. For example, adding "x" returns true, setting "x"
		/// again returns false, and setting "y" returns true.
		/// </summary>
		public bool SetValue(object key, object value)
		{
			if (vHash.Contains(key)) {
				if (!vHash[key].Equals(value)) {
					vHash[key] = value;
					return true;
				}
				return false;
			}
			vHash.Add(key, value);
			return value.Equals("") == false;
		}
	}

	[Serializable] 
	internal struct VSelInput: IInput
	{
		private Hashtable fileHash;
		private Hashtable vHash;

		/// <summary>
		/// vHash stays null until SetFile selects a file, so GetValue and SetValue need SetFile to
		/// be called first.
		/// </summary>
		public VSelInput(int i)
		{
			fileHash = new Hashtable();
			vHash = null;
		}

		public object GetValue(object key)
		{
			if (vHash.Contains(key)) {
				return vHash[key];
			}
			return null;
		}

		public bool SetValue(object key, object value)
		{
			if (vHash.Contains(key)) {
				if (!vHash[key].Equals(value)) {
					vHash[key] = value;
					return true;
				}
				return false;
			}
			vHash.Add(key, value);
			return value.Equals("") == false;
		}
		/// <summary>
		/// Creates an empty table the first time a file key is seen and reuses it afterwards, so
		/// values set for one file survive switching to another file and back.
		/// </summary>
		public void SetFile(string key){
			if (!fileHash.Contains(key)) {
				fileHash.Add(key, new Hashtable());
			}
			vHash = (Hashtable)fileHash[key];
		}
	}

	[Serializable] 
	internal struct VFileSet: IItem, ICond
	{	
		int ID;
		private Hashtable strHash;
		private Hashtable condHash;
		public ArrayList[] dispAry;

		public VFileSet(int id)
		{
			
			ID = id;
			condHash = new Hashtable();
			// Always four lists, each created empty here.
			dispAry = new ArrayList[4];
			int index = 0;
			do
			{
				dispAry[index] = new ArrayList();
				index++;
			}
			while (index < 4);

			strHash = new Hashtable();
		}

		public short GetType()
		{
			return (short)ModeType.FILE;
		}

		public int GetID()
		{
			return ID;
		}

		public void SetString(string v, short ind)
		{
			if (strHash.ContainsKey(ind)) {
				strHash[ind] = v;
				return;
			}
			strHash.Add(ind, v);
		}

		/// <summary>
		/// Missing entries and null entries both read as the empty string.
		/// </summary>
		public string GetString(short ind)
		{
			if (!strHash.ContainsKey(ind) || strHash[ind] == null) {
				return "";
			}
			return strHash[ind].ToString();
		}

		public void SetInt(int v, short ind)
		{
		}

		public int GetInt(short ind)
		{
			return 0;
		}

		public bool CheckCond(int cond, int ans, bool change)
		{
			return FC.Check(condHash, cond, ans, change);
		}
	}

	[Serializable] 
	internal struct VCondInput: ICond
	{
		private Hashtable condHash;
		public VCondInput(int i)
		{
			condHash = new Hashtable();
		}

		public bool CheckCond(int cond, int ans, bool change)
		{
			bool result = FC.Check(condHash, cond, ans, change);
			return result;
		}

		/// <summary>
		/// Makes ans the only set bit for cond and returns the index that was set before, or -1 if
		/// none was. With bits {2} and ans 0, bit 0 is set, bit 2 is cleared and 2 is returned. The
		/// array grows first when ans is past its end.
		/// </summary>
		public int SetCheck(int cond, int ans)
		{
			int num = -1;
			if (condHash.ContainsKey(cond)) {
				BitArray bitArray = (BitArray)condHash[cond];
				if (bitArray.Length <= ans) {
					bitArray.Length = ans + 1;
				}
				int i = 0;
				if (0 < bitArray.Length) {
					do {
						if (ans == i) {
							bitArray.Set(i, true);
						} else if (bitArray[i]) {
							num = i;
							bitArray.Set(i, false);
						}
						i++;
					} while (i < bitArray.Length);
				}
			} else {
				// A new condition gets room for ans plus one more bit. Nothing was set before, so
				// -1 is returned.
				BitArray bitArray2 = new BitArray(ans + 2);
				bitArray2.Set(ans, true);
				condHash.Add(cond, bitArray2);
			}
			return num;
		}

		/// <summary>
		/// Fails as soon as ic reports an answer i for a recorded condition whose bit is not set
		/// here. Indices past this array's length are never asked about.
		/// </summary>
		public bool Check(ICond ic)
		{
			IEnumerator enumerator = condHash.Keys.GetEnumerator();
			if (enumerator.MoveNext()) {
				do {
					int cond = (int)enumerator.Current;
					IEnumerator enumerator2 = ((BitArray)condHash[cond]).GetEnumerator();
					int i = 0;
					if (enumerator2.MoveNext()) {
						do {
							if (ic.CheckCond(cond, i, false) && !((bool)enumerator2.Current)) {
								return false;
							}
							i++;
						} while (enumerator2.MoveNext());
					}
				} while (enumerator.MoveNext());
			}
			return true;
		}
	}

	[Serializable] 
	internal struct VChkInput : IInput
	{
		private Hashtable vHash;

		public VChkInput(int i)
		{
			vHash = new Hashtable();
		}

		public object GetValue(object key)
		{
			if (vHash.Contains(key)) {
				return vHash[key];
			}
			return null;
		}

		public bool SetValue(object key, object value)
		{
			if (vHash.Contains(key)) {
				if (vHash[key] != value) {
					vHash[key] = value;
					return true;
				}
				return false;
			}
		// Unlike the other input types, a first add returns true even for an empty string.
		vHash.Add(key, value);
		return true;
		}
	}

	[Serializable] 
	internal struct VComInput : IInput
	{
		private Hashtable vHash;
		public ValueType vIn;
		public ValueType vSel;
		public ValueType vChk;
		public ValueType vCnd;

		/// <summary>
		/// this() zeroes every field, which lets the ValueType fields stay unassigned here.
		/// </summary>
		public VComInput(int i) : this()
		{
			vHash = new Hashtable();
		}

		public object GetValue(object key)
		{
			if (vHash.Contains(key)) {
				return vHash[key];
			}
			return null;
		}

		public bool SetValue(object key, object value)
		{
			if (vHash.Contains(key)) {
				if (!vHash[key].Equals(value)) {
					vHash[key] = value;
					return true;
				}
				return false;
			}
			vHash.Add(key, value);
			return value.Equals("") == false;
		}
	}

	//入力データファイルの読み込みで入力データの型だけを許す
	internal sealed class InBinder : SerializationBinder
	{
		private static readonly Type[] types = { typeof(VComInput), typeof(VInInput), typeof(VSelInput),
			typeof(VChkInput), typeof(VCondInput), typeof(Hashtable), typeof(BitArray) };

		/// <summary>
		/// Matches on the full type name alone and ignores the assembly name. Any other type stops
		/// deserialization with a SerializationException carrying that name.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type t in types) {
				if (t.FullName == typeName) return t;
			}
			throw new SerializationException(typeName);
		}
	}
}
