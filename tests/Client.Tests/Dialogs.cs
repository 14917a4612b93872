using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

// Forms, message boxes and the static log and language are shared: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Answers, in order, the windows a step opens while it runs, and keeps their texts.
internal sealed class Dialogs : IDisposable
{
	private readonly Timer timer = new Timer { Interval = 50 };
	private readonly HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
	public readonly List<string> Texts = new List<string>();

	public Dialogs(params Action<Form>[] answers)
	{
		var queue = new Queue<Action<Form>>(answers);
		timer.Tick += (s, e) =>
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (form.Visible && seen.Add(form))
				{
					// A message box draws its text itself: read it from the form's fields.
					Texts.Add(form.Text + "|" + string.Join("|", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
						.Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
					if (queue.Count > 0)
					{
						queue.Dequeue()(form);
					}
				}
			}
		};
		timer.Start();
	}

	// A message box takes its answer from its own button of that name.
	public static Action<Form> Answer(DialogResult result) => form =>
	{
		if (form.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) is Button[] buttons)
		{
			buttons.First(b => b != null && b.Text == result.ToString()).PerformClick();
		}
		else
		{
			form.DialogResult = result;
		}
	};

	public static Action<Form> Type(string text) => form =>
	{
		form.Controls.OfType<TextBox>().First().Text = text;
		form.DialogResult = DialogResult.OK;
	};

	public static T Field<T>(object owner, string name) =>
		(T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

	public static void Call(object owner, string name) =>
		owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, EventArgs.Empty });

	public void Dispose() => timer.Dispose();
}
