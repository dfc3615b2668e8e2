using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Starter;

// WinForms and GDI+ are not for several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Test helper: builds the form as Main does, with its data folder pointed at the test output
// (the test host, not Starter.exe, is the running program), and reaches its private members.
static class T {
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	public static readonly string DIR = Path.GetDirectoryName(new Uri(typeof(T).Assembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar;

	public static SForm NewForm() {
		Set(typeof(SForm), "ROOT", DIR);
		Set(typeof(SForm), "DATAFRD", DIR + "data" + Path.DirectorySeparatorChar);
		Set(typeof(SForm), "PICFRD", DIR + "pic" + Path.DirectorySeparatorChar);
		Set(typeof(SForm), "COMSET", DIR + "data" + Path.DirectorySeparatorChar + "data.bin");
		Set(typeof(SForm), "SETFILE", DIR + "data" + Path.DirectorySeparatorChar + "setting.ini");
		File.Delete(DIR + "data" + Path.DirectorySeparatorChar + "setting.ini");
		SForm f = new SForm(null);
		f.Show();
		return f;
	}

	public static object Get(object o, string name) {
		Type t = o as Type ?? o.GetType();
		for (; t != null; t = t.BaseType) {
			FieldInfo fi = t.GetField(name, ALL);
			if (fi != null) return fi.GetValue(o is Type ? null : o);
		}
		throw new MissingFieldException(name);
	}

	public static void Set(object o, string name, object v) {
		Type t = o as Type ?? o.GetType();
		t.GetField(name, ALL).SetValue(o is Type ? null : o, v);
	}

	public static object Call(object o, string name, params object[] a) {
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethods(ALL).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == a.Length &&
				x.GetParameters().Select((p, i) => a[i] == null || p.ParameterType.IsInstanceOfType(a[i]) || p.ParameterType.IsEnum).All(b => b));
			if (m != null) return m.Invoke(o, a);
		}
		throw new MissingMethodException(name);
	}

	// A mouse event on the page panel, as the user moving over and pressing at (x, y).
	public static void Click(SForm f, int x, int y) {
		MouseEventArgs e = new MouseEventArgs(MouseButtons.None, 0, x, y, 0);
		Call(f, "PLFile_MouseMove", null, e);
		Call(f, "PLFile_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
	}

	// Hover, press and release on a control at a point, through UControl's own handlers.
	public static void Press(Control c, Point pt) {
		Call(c, "UC_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y, 0));
		Call(c, "UC_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
		Call(c, "UC_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0));
	}

	// What a control's back buffer shows now.
	public static Bitmap Shown(Control c) {
		Bitmap b = new Bitmap(c.Width, c.Height);
		using (Graphics g = Graphics.FromImage(b)) ((BufferedGraphics)Get(c, "bg")).Render(g);
		return b;
	}

	// Closes a message box shortly after it opens, so that the job under test goes on.
	public static string CloseBoxes(Action job) {
		string text = null;
		Timer tm = new Timer { Interval = 300 };
		tm.Tick += (s, e) => {
			foreach (Form b in Application.OpenForms.Cast<Form>().Where(x => !(x is SForm)).ToArray()) {
				text = b.Text;
				b.Close();
			}
		};
		tm.Start();
		try { job(); } finally { tm.Stop(); }
		return text;
	}
}
