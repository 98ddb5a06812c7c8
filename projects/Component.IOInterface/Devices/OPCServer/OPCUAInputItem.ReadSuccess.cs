#define OPCUA_TRACE

#region Uasing directives

using System;
using UnifiedAutomation.UaBase;
using UnifiedAutomation.UaClient;
using ALNEVIO.RSProduction.Data.Client.Model;

#endregion

namespace Component.IOInterface.Devices.OPCServer
{
  public partial class OPCUAInputItem
  {

    #region Variables
    #endregion

    #region Public

    public void ReadSuccess(string value)
    {
      DateTime now = RSDateTime.Now;
      LastReadDateAttempt = now;
      // Taken before UpdateStatusMessage below stamps LastChecked with the current time.
      DateTime previousCheck = LastChecked;

      // Compared before ChangeValue runs, so the test uses the value held before this read.
      // 8-bit and 16-bit inputs hold the reading as padded binary text, so it is compared in that form.
      int bits;
      bool multiBit = OPCInput.EntityTypeID == OPCTypes.OPCBoolInput8Bit || OPCInput.EntityTypeID == OPCTypes.OPCBoolInput16Bit;
      bool valueChanged = (multiBit && int.TryParse(value, out bits) ? Convert.ToString(bits, 2).PadLeft(OPCInput.EntityTypeID == OPCTypes.OPCBoolInput8Bit ? 8 : 16, '0') : value.ToString()) != OPCInput.CurrentValue;

      if (valueChanged)
      {
        try
        {
          opcInstance.TriggerConnectedOPCInputs(this, ServerReadDate);

        }
        catch (Exception err)
        {
          ReadError("Error when triggering connected OPCInputs!", "TriggerConnectedOPCInputs", err);
          // Returning here skips ChangeValue and leaves firstRead unchanged, so the next read
          // makes the same comparison again.
          return;
        }


      }

      if (ChangeValue(value))
      {
        if (firstRead)
        {
          opcInstance.LogMessage(OPCInput.Name + " ID: " + ID + " first read done");
        }
        else
        {
          if (InError)
          {
            opcInstance.LogMessage(OPCInput.Name + " ID: " + ID + " started working after error");
          }
        }

        InError = false;
        ErrorSessionCount = 0;

        UpdateStatusMessage("Good");

        // The first read is skipped because LastChecked is only set at the end of a successful
        // read.
        if (CurrentSubscription == null && !firstRead)
        {
          //Ingen subscription i detta fallet. Reader bara varje refreshrate..
          //Kollar om vi är sega
          LastReadTime = (now - previousCheck).TotalMilliseconds;
          // With Refreshrate 1000, a read counts as late when more than 1500 milliseconds have passed.
          if (LastReadTime > Refreshrate * 1.5)
          {

            opcInstance.LogMessage("Late read detected on " + OPCInput.Caption + " ID: " + OPCInput.ID.ToString() + " number of reads " + NumberOfReads.ToString() + " RefreshTime " + Refreshrate.ToString() + " MeanReadTime " + MeanReadTime.ToString() + " LastReadTime " + LastReadTime);
          }

          // Running mean: a mean of 2 over 4 reads plus a read of 7 gives (8 + 7) / 5 = 3.
          MeanReadTime = ((MeanReadTime) * NumberOfReads + LastReadTime) / (NumberOfReads + 1);
          NumberOfReads += 1;

        }

        LastChecked = now;

        //Bara om value skiljer sig från förra skrivningen
        if (valueChanged)
        {
          LastUpdated = now;
        }


      }

      // Cleared even when ChangeValue returns false.
      firstRead = false;
    }


    #endregion
  }
}
