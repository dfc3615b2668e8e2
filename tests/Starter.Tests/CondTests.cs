/*
 * Checks how answers drive the condition logic. Document 2 and question 1 both depend on question
 * 0 having answer 0, so choosing answer 1 there makes the document not apply and makes Next skip
 * question 1. It also makes the document list refuse that document while still accepting document
 * 0.
 */
using System.Windows.Forms;
using Starter;
using Xunit;

public class CondTests {
	/// <summary>
	/// InMode values are read by name from the type of the form's iMode field.
	/// </summary>
	static object Mode(SForm f, string name) {
		return T.Get(f, "iMode").GetType().GetField(name).GetValue(null);
	}

	[Fact]
	public void ChoosingTheAnswerFlipsWhetherTheDependentDocumentApplies() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "ChangeMode", Mode(f, "COND"), (short)0, true);
			object kazei = T.Call(f, "GetItem", ModeType.FILE, 2);
			// y 210 falls in answer 1's row, which DrawCheck places at 200.
			T.Click(f, 40, 210);		//答え1「選択しない」
			Assert.False((bool)T.Call(f, "GetCondCheck", kazei));
			Assert.EndsWith(" (更新)", f.Text);
			// y 160 falls in answer 0's row at 150.
			T.Click(f, 40, 160);		//答え0「選択する」
			Assert.True((bool)T.Call(f, "GetCondCheck", kazei));
			// Choosing answer 0 clears answer 1.
			Assert.False((bool)T.Call(f, "GetCondCheck", 0, 1));
		}
	}

	[Fact]
	public void NextSkipsTheQuestionThatDoesNotApply() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "ChangeMode", Mode(f, "COND"), (short)0, true);
			T.Click(f, 40, 210);		//課税事業者を選択しない → 簡易課税は飛ばす
			// TSInput item 2 is Next; from question 0 it lands on question 2.
			T.Call(f, "TSBUniqClick", ((ToolStrip)T.Get(f, "TSInput")).Items[2], null);
			Assert.Equal(2, T.Call(f, "ILGetSelInd", Mode(f, "COND")));
			T.Call(f, "TSBUniqClick", ((ToolStrip)T.Get(f, "TSInput")).Items[2], null);
			// Past the last question Next moves to basic input.
			Assert.Equal("COMIN", T.Get(f, "iMode").ToString());
			T.Call(f, "ChangeMode", Mode(f, "COND"), (short)0, false);
			// Item 1 steps back from question 0 to the start screen.
			T.Call(f, "TSBUniqClick", ((ToolStrip)T.Get(f, "TSInput")).Items[1], null);
			Assert.Equal("START", T.Get(f, "iMode").ToString());
		}
	}

	[Fact]
	public void ListRefusesAnItemThatDoesNotApply() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "ChangeMode", Mode(f, "COND"), (short)0, true);
			T.Click(f, 40, 210);
			UItemList docs = ((UControl[])T.Get(f, "uilAry"))[2] as UItemList;
			T.Call(docs, "SelectSend", 2);		//使わない書類
			Assert.Equal("COND", T.Get(f, "iMode").ToString());
			T.Call(docs, "SelectSend", 0);
			Assert.Equal("FILE", T.Get(f, "iMode").ToString());
			Assert.Equal(0, docs.GetSelectInd());
		}
	}
}
