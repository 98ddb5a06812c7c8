/*
 * Links each status and counter input of the current OPC server (every input except value and
 * 8/16-bit bool inputs) to a black box input and keeps their names in step. The first pass
 * connects unconnected inputs by input number, and the second renames the single connected black
 * box input after its input.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;
using OpcLabs.EasyOpc.DataAccess;
using UnifiedAutomation.UaBase;

namespace Component.IOInterface.Devices.OPCServer
{
	public abstract partial class OPCServer : IIOUnit
	{
		private void UpdateStatusAndCounterInputs()
		{
			List<IRSProxyItem> statusAndCounterInputs = ((RSReferenceCollectionBase)CurrentOPCServer.OPCServerInputs).Where((IRSProxyItem x) => x.EntityTypeID != OPCTypes.OPCValueInput && x.EntityTypeID != OPCTypes.OPCBoolInput8Bit && x.EntityTypeID != OPCTypes.OPCBoolInput16Bit).ToList();
			foreach (dynamic input in statusAndCounterInputs.Where((IRSProxyItem x) => ((dynamic)x).ConnectedBlackBoxInputs.Count == 0).ToList())
			{
				dynamic blackBoxInput = GetBlackBoxInput(input.InputNumber);
				// With no black box input for that number, the input stays unconnected and is
				// skipped by the second pass.
				if (blackBoxInput != null)
				{
					input.ConnectedBlackBoxInputs.Add(blackBoxInput);
				}
			}
			// The count is re-evaluated here, so inputs connected by the first pass are renamed
			// too; inputs with two or more connections are left alone.
			foreach (dynamic input in statusAndCounterInputs.Where((IRSProxyItem x) => ((dynamic)x).ConnectedBlackBoxInputs.Count == 1).ToList())
			{
				dynamic connectedInput = ((RSReferenceCollectionBase)input.ConnectedBlackBoxInputs).FirstOrDefault();
				connectedInput.Name = input.Name;
			}
		}
	}
}
