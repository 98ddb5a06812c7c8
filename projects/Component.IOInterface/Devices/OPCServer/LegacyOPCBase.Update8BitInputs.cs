/*
 * Links each 8-bit boolean input of the current OPC server to black-box inputs and renames the
 * linked inputs by bit position.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.Data;
using Module.IOInterface.Code;
using System;
using System.Linq;

namespace Component.IOInterface.Devices.OPCServer
{
	public abstract partial class LegacyOPCBase : IIOUnit
	{
		private void Update8BitInputs()
		{
			foreach (dynamic item in ((RSReferenceCollectionBase)CurrentOPCServer.Inputs).Where(x => x.EntityTypeID == DataInterfaceTypes.BoolInput8Bit).ToList())
			{
				// Each call adds at most one black-box input, and only while fewer than eight are
				// connected.
				if ((item.ConnectedBlackBoxInputs.Count < 8))
				{
					var ResolvedInputProxy = GetBlackBoxInput(item.InputNumber);
					if (ResolvedInputProxy != null)
					{
						item.ConnectedBlackBoxInputs.Add(ResolvedInputProxy);
					}
				}

				int i = 0;
				// Ordering by IdNumber fixes the bit indexes, so for an item named "X" the lowest
				// IdNumber becomes "XBit 0".
				foreach (dynamic blackBoxInput in ((RSReferenceCollectionBase)item.ConnectedBlackBoxInputs).OrderBy(x => ((dynamic)x).IdNumber).ToList())
				{
					blackBoxInput.Name = item.Name + "Bit " + i;
					i++;
				}

			}
		}
	}
}
