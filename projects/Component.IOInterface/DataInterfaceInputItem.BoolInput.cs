/*
 * Reads a raw input string as a boolean for the first connected black box input, records an up or
 * down event time in debug mode, then stores the string as the current value and requests a status
 * update.
 */
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
		private void HandleBoolInput(string value)
		{
			// Only the first connected input is used; if there is none, the value is not stored
			// either.
			dynamic connectedBlackBoxInput = ((RSReferenceCollectionBase)InputEntity.ConnectedBlackBoxInputs).FirstOrDefault();

			if (connectedBlackBoxInput != null)
			{
				bool triggerBool = false;
				// "0" and "1" fail TryParse, which leaves false, so they are handled below.
				bool triggerStringConvert = (bool.TryParse(value.ToString(), out triggerBool) || ((value.ToString() == "0") || (value.ToString() == "1")));
				if (triggerStringConvert || (InputEntity.TrueValue != ""))
				{
					if (InputEntity.TrueValue != "")
					{
						// A configured TrueValue overrides parsing: only an exact match counts as
						// true.
						triggerBool = (value.ToString() == InputEntity.TrueValue);
					}
					else if ((value.ToString() == "0") || (value.ToString() == "1"))
					{
						triggerBool = (value.ToString() == "1");
					}
					if (InputEntity.CurrentValue != value.ToString())
					{
						// Inverted flips the meaning, so with Inverted set, "true" records a down
						// event.
						if ((connectedBlackBoxInput != null) && (triggerBool != connectedBlackBoxInput.Inverted) && connectedBlackBoxInput.Debug)
						{
							connectedBlackBoxInput.LastUpEvent = RSDateTime.Now;
						}
						else
						{
							if ((connectedBlackBoxInput != null) && connectedBlackBoxInput.Debug)
							{
								connectedBlackBoxInput.LastDownEvent = RSDateTime.Now;
							}
						}
						connectedBlackBoxInput.Model.Save(connectedBlackBoxInput);
					}
				}
				// Also runs for values that could not be read as a boolean, so those are still
				// stored.
				if (InputEntity.CurrentValue != value)
				{
					InputEntity.CurrentValue = value.ToString();
					InputEntity.Model.Save(InputEntity);
					dataInterfaceInstance.TriggerStatusUpdate();
				}
			}
		}
	}
}
