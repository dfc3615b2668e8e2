/*
 * Tests entering one value. ChangeMode to COMIN with 1 shows the CBInput combo box. An Enter
 * through SForm_KeyDown then stores its text, read back with GetComIn(4), and adds " (更新)" to the
 * title. Other tests cover Enter on an empty field, Shift+Tab on the cover, and the suggestion
 * lists from GetCominSelect.
 */
using System.Windows.Forms;
using Starter;
using Xunit;

public class InputTests {
	[Fact]
	public void EnteredValueIsStoredAndMarksTheInputChanged() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "ChangeMode", T.Get(f, "iMode").GetType().GetField("COMIN").GetValue(null), (short)1, true);
			ComboBox cb = (ComboBox)T.Get(f, "CBInput");
			Assert.True(cb.Visible);			//最初の欄（法人名）に開く
			cb.Text = "株式会社テスト";
			// The key goes straight to the form's handler, with a null sender.
			T.Call(f, "SForm_KeyDown", null, new KeyEventArgs(Keys.Enter));
			Assert.Equal("株式会社テスト", T.Call(f, "GetComIn", 4));
			Assert.EndsWith(" (更新)", f.Text);
		}
	}

	[Fact]
	public void NothingEnteredIntoAnEmptyFieldChangesNothing() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "ChangeMode", T.Get(f, "iMode").GetType().GetField("COMIN").GetValue(null), (short)1, true);
			T.Call(f, "SForm_KeyDown", null, new KeyEventArgs(Keys.Enter));
			// Neither the change flag nor the title moves when nothing was typed.
			Assert.False((bool)T.Get(f, "inDataUpdate"));
			Assert.DoesNotContain("(更新)", f.Text);
		}
	}

	[Fact]
	public void ShiftTabOnTheCoverLeavesThePageAsItWas() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "SForm_KeyDown", null, new KeyEventArgs(Keys.Tab | Keys.Shift));
			Assert.Equal("START", T.Get(f, "iMode").ToString());
		}
	}

	[Fact]
	public void DateAndAddressFieldsOfferTheirSuggestions() {
		using (SForm f = T.NewForm()) {
			T.Call(f, "SetComIn", 12, "東京都千代田区");
			// The value stored for field 12 comes back as the only suggestion for field 7. Field 2
			// offers 31 entries with no value set.
			Assert.Equal(new[] { "東京都千代田区" }, T.Call(f, "GetCominSelect", 7));
			Assert.Equal(31, ((string[])T.Call(f, "GetCominSelect", 2)).Length);
		}
	}
}
