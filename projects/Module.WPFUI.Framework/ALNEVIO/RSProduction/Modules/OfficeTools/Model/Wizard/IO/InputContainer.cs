/*
 * Pairs one dynamic input object with a fixed display name, which ToString returns so that lists
 * show the name.
 */
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO
{
	public class InputContainer : PropertyChangedBase
	{
		public InputContainer(string name, dynamic input)
		{
			this.Name = name;
			this.Input = input;
		}

		#region Public Properties

		public string Name { get; }

		public dynamic Input { get; }

		#endregion // Public Properties

		#region Overrides

		public override string ToString()
		{
			return this.Name;
		}

		#endregion // Overrides
	}
}
