using System.Configuration;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace FenteLin.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance;

		public static Settings GetInstance()
		{
			return defaultInstance;
		}

		static Settings()
		{
			defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("NONE")]
		public string FolderPresets
		{
			get
			{
				return (string)this[StringTable.Lookup(1231834476)];
			}
			set
			{
				this[StringTable.Lookup(1231834476)] = value;
			}
		}
	}
}
