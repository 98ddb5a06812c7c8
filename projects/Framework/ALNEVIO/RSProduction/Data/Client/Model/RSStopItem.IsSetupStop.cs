/*
 * Decides whether a stop counts as a setup stop: a set misc category alone decides, otherwise a
 * changeover loss reason category on the categorized stop does.
 */
using ALNEVIO.RSProduction.Data.Client;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged,IComparable<RSStopItem>
    {
        public bool IsSetupStop 
        {
          get 
            {   if (_MiscCategory != null)
                {
                  // Once a misc category is set, this result is final and the categorized stop is
                  // never checked.
                  return _MiscCategory == ProducingUnit.SetupStopReason;
                }

                // A missing categorized stop, stop reason or category falls through to false
                // instead of throwing.
                if (_CategorizedStop != null && _CategorizedStop.StopReason != null && _CategorizedStop.StopReason.LossReasonCategory?.ID == DataRepositoryShared.RSEntityTypes.RSChangeOver)
                { return true; }

                return false;
            }                
        }
    }
}
