/*
 * Holds one I/O interface object, which is reached only through dynamic members, for display in
 * the wizard. It keeps the interface's caption as the display name and wraps each of its inputs in
 * an InputContainer.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.IO
{
	public class BlackBoxContainer : PropertyChangedBase
	{
		public BlackBoxContainer(dynamic ioInterface)
		{
			this.BlackBoxInstance = ioInterface;
			this.Name = ioInterface.Caption;
			// Select is deferred, so every enumeration of InputContainers reads Inputs again and
			// builds new InputContainer instances.
			this.InputContainers = ((RSReferenceCollectionBase)ioInterface.Inputs).Select(x => new InputContainer(x.Caption, x));
		}

		#region Public Properties

		public IEnumerable<InputContainer> InputContainers { get; }

		public dynamic BlackBoxInstance { get; }

		public string Name { get; }

		#endregion // Public Properties

		#region Overrides

		public override string ToString()
		{
			return this.Name;
		}

		#endregion // Overrides
	}
}
