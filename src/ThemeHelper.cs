/*
 * Gives Alignments controls one fixed look: UpdateButtonLayout sets size, fonts, texts and shape,
 * and then ApplyColorScheme picks state colours from whether the button is enabled.
 */
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ThemeHelper
{
	public ThemeHelper()
	{
	}

	private static Color s_AktivFarbe = Color.DodgerBlue;
	private static Color s_AktivTextFarbe = Color.AliceBlue;
	private static Color s_InaktivFarbe = Color.DarkGray;
	private static Color s_InaktivTextFarbe = Color.DarkGray;

	private static Alignments.ButtonStyle s_ButtonStyle = Alignments.ButtonStyle.Rounded;

	/// <summary>
	/// Styles Alignments controls at the top level and one level inside a GroupBox or Panel; deeper
	/// nesting is not visited. Any exception ends the loop silently, leaving the remaining controls
	/// unstyled.
	/// </summary>
	public static void ApplyStyleToControls(Control.ControlCollection _thisPanel)
	{
		try
		{
			Alignments _btn;
		    foreach (Control CTL in _thisPanel)
			{
				var bGB = CTL is GroupBox;
				if (bGB)
				{
					var grp = (GroupBox)CTL;
					foreach (Control CTLGrp in grp.Controls)
					{
						var bBtn = CTLGrp is Alignments;
						if (bBtn)
						{
							_btn = (Alignments)CTLGrp;
							// Design vom Button ändern
							UpdateButtonLayout(_btn);
						}
					}
				}
				else
				{
					var bPanel = CTL is Panel;
					if (bPanel)
					{
						var panel = (Panel)CTL;
						foreach (Control CTLGrp in panel.Controls)
						{
							var bBtn = CTLGrp is Alignments;
							if (bBtn)
							{
								_btn = (Alignments)CTLGrp;
								// Design vom Button ändern
								UpdateButtonLayout(_btn);
							}
						}
					}
					else
					{
						var bBtn2 = CTL is Alignments;
						if (bBtn2)
						{
							_btn = (Alignments)CTL;
							// Design vom Button ändern
							UpdateButtonLayout(_btn);
						}
					}
				}
			}
		}
		catch
		{

		}
	}
	/// <summary>
	/// Colours follow Enabled at call time, so a button enabled or disabled later keeps its old
	/// colours until this runs again. The renderer is disposed after UpdateStateColors, even when
	/// that call throws.
	/// </summary>
	public static void ApplyColorScheme(Alignments button)
	{
		TabRenderer StateColor = new TabRenderer();
		try
		{
			if (button.Enabled)
			{
				StateColor.SetPressedBorderColor(s_AktivFarbe);
				StateColor.SetPressedGlowColor(s_AktivFarbe);
				StateColor.SetDisabledBorderColor(s_AktivTextFarbe);
				StateColor.SetDisabledFillColor(s_AktivTextFarbe);
			}
			else
			{
				StateColor.SetPressedBorderColor(s_InaktivFarbe);
				StateColor.SetPressedGlowColor(s_InaktivFarbe);
				StateColor.SetDisabledBorderColor(s_InaktivTextFarbe);
				StateColor.SetDisabledFillColor(s_InaktivTextFarbe);
			}
			button.UpdateStateColors(StateColor);
		}
		finally
		{
			if (StateColor != null)
			{
				StateColor.Dispose();
			}
		}
	}
	/// <summary>
	/// Fixes the size at 100 by 35 with AutoSize off, creates new Font objects on every call and
	/// finishes by applying the colour scheme.
	/// </summary>
	private static void UpdateButtonLayout(Alignments button)
	{
		button.Size = new Size(100, 35);
		button.AutoSize = false;
		button.ShiftPosition = s_ButtonStyle;
		button.OffFont = new Font(StringTable.Lookup(1231837570), 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		button.OffText = StringTable.Lookup(1231843713);
		button.OnFont = new Font(StringTable.Lookup(1231837570), 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		button.OnForeColor = Color.White;
		button.OnText = StringTable.Lookup(1231843831);
		button.ShowToolTips = false;
		ApplyColorScheme(button);
	}
}
