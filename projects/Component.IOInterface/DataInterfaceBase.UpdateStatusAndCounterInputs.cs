/*
 * Links the current entity's input connections, except value and 8/16-bit bool inputs, to
 * black-box inputs found by input number, then copies each connection's name onto its sole linked
 * black-box input.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : Module.IOInterface.Code.IIOUnit
    {
        private void UpdateStatusAndCounterInputs()
        {
            List<IRSProxyItem> entityconnections = ((RSReferenceCollectionBase)CurrentDataInterfaceEntity.Inputs).Where(x => x.EntityTypeID != DataInterfaceTypes.ValueInput
            && x.EntityTypeID != DataInterfaceTypes.BoolInput8Bit
            && x.EntityTypeID != DataInterfaceTypes.BoolInput16Bit).ToList();

            // Only unlinked connections are filled; a null lookup leaves one unlinked.
            foreach (dynamic con in entityconnections.Where(x => ((dynamic)x).ConnectedBlackBoxInputs.Count == 0).ToList())
            {
                var inp = GetBlackBoxInput(con.InputNumber);
                if (inp != null) con.ConnectedBlackBoxInputs.Add(inp);
            }
            // Runs after linking so new links are renamed too; connections with several inputs are
            // skipped.
            foreach (dynamic con in entityconnections.Where(x => ((dynamic)x).ConnectedBlackBoxInputs.Count == 1).ToList())
            {
                ((dynamic)((RSReferenceCollectionBase)con.ConnectedBlackBoxInputs).FirstOrDefault()).Name = con.Name;
            }
        }
    }
}
