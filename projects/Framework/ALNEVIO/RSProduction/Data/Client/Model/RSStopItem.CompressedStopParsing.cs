/*
 * Builds one stop from a compressed text record whose first '§' part holds '|'-separated start
 * offset, duration, stop reason id and station id, and whose second part is a comment. Before
 * parsing, the constructor reloads the stop reason and station caches from the producing unit's
 * model whenever they are more than an hour old. It then resolves the ids against those caches
 * under the same lock.
 */
namespace ALNEVIO.RSProduction.Data.Client.Model
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.Linq;
  using ALNEVIO.RSProduction.Framework.Data.Model;
  using DataRepositoryShared;

  /// <summary>
  /// Info about a Stop record in RSProduction.
  /// </summary>
  public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
  {
    #region Additional classes
    /// <summary>
    /// Contains stop data.
    /// </summary>
    public partial class CompressedStop
    {
      #region Constructors
      /// <summary>
      /// Creates and initializes a new instance of the CompressedStop class.
      /// </summary>
      /// <param name="producingUnit">Producing unit that this stop is from.</param>
      /// <param name="stopData">Stop data.</param>
      /// <param name="intervalStart">The interval start of the Stop Item that this stop belongs to.</param>
      public CompressedStop(dynamic producingUnit, string stopData, DateTime intervalStart)
      {
        // Populate stop reason and station caches
        if (cacheDate < RSDateTime.Now.AddHours(-1))
        {
          lock (stopReasonCache)
          {
            // Checked again inside the lock so that threads waiting on the lock do not reload
            // caches another thread has just refreshed.
            if (cacheDate < RSDateTime.Now.AddHours(-1))
            {
              stopReasonCache.Clear();
              stationCache.Clear();

              // Both lists come from the producing unit's model, so the caches reflect whichever
              // unit first triggers a reload.
              List<object> stopReasons = ((IEnumerable<object>)((IDataModel)producingUnit.Model).GetItems(RSEntityTypes.RSStopReason, true)).ToList();
              List<object> stations = ((IEnumerable<object>)((IDataModel)producingUnit.Model).GetItems(RSEntityTypes.RSStation, true)).ToList();

              foreach (var sr in stopReasons)
              {
                // An id of 0 is never cached, and on duplicate ids the first item wins.
                if (((dynamic)sr).DataFieldID != 0 && !stopReasonCache.ContainsKey(((dynamic)sr).DataFieldID))
                {
                  stopReasonCache.Add(((dynamic)sr).DataFieldID, sr);
                }
              }

              foreach (var station in stations)
              {
                if (((dynamic)station).DataFieldID != 0 && !stationCache.ContainsKey(((dynamic)station).DataFieldID))
                {
                  stationCache.Add(((dynamic)station).DataFieldID, station);
                }
              }

              cacheDate = RSDateTime.Now;
            }
          }
        }

        // A non-numeric offset, duration or id makes the parse calls below throw.
        string[] splittedItems = stopData.Split('§');
        if (splittedItems.Length > 0)
        {
          string[] stopParams = splittedItems[0].Split('|');
          if (stopParams.Length > 1)
          {
            // The offset and duration are seconds, with IntervalEnd relative to IntervalStart; for
            // example, with intervalStart 08:00 and "90|30", the stop runs from 08:01:30 to
            // 08:02:00.
            IntervalStart = intervalStart.AddSeconds(double.Parse(stopParams[0], CultureInfo.InvariantCulture));
            IntervalEnd = IntervalStart.AddSeconds(double.Parse(stopParams[1], CultureInfo.InvariantCulture));
            if (stopParams.Length > 2)
            {
              int stopReasonId = int.Parse(stopParams[2]);
              lock (stopReasonCache)
              {
                // An id of 0 or one missing from the cache leaves StopReason unset.
                if (stopReasonId != 0 && stopReasonCache.ContainsKey(stopReasonId))
                {
                  this.StopReason = stopReasonCache[stopReasonId];
                }
              }
            }
            if (stopParams.Length > 3)
            {
              int stationId = int.Parse(stopParams[3]);
              // Station lookups take the stopReasonCache lock because that lock also guards
              // reloads of stationCache.
              lock (stopReasonCache)
              {
                if (stationId != 0 && stationCache.ContainsKey(stationId))
                {
                  this.Station = stationCache[stationId];
                }
              }
            }

            // Anything after a second '§' is ignored.
            if (splittedItems.Length > 1)
            {
              this.Comment = splittedItems[1];
            }
          }
        }
      }
      #endregion Constructors
    }
    #endregion Additional classes
  }
}
