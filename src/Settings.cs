/*
 * Holds the FirstStart flag, which defaults to true, on the shared settings base, created with an
 * empty name.
 */
using CommonLibrary.BaseClasses;
using System.ComponentModel;

namespace FileRecovery
{
	public class Settings : BaseSettings<Settings>
	{
		#region props
		[DefaultValue(true)]
		public bool FirstStart { get; set; }
		#endregion

		public Settings() : base("")
		{
		}
	}
}
