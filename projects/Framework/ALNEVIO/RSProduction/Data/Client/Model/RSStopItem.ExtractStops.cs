/*
 * Builds the list of stops for one prepared interval of a producing unit from one of three
 * sources, tried in order: the semicolon-separated stop array in the interval's OEE total data,
 * compressed stops read from its schedule instances, or the interval itself and the gaps between
 * its cycles. Each candidate is built by CreateStop and handed to AddStopToList, whose true return
 * ends the loop that produced it. Because the method is static, hasCompressed and
 * hasCompressedCalculated are shared by every call and cache whether schedule instances carry
 * ProductionStopData.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model {
    public partial class RSStopItem : IRSProxyItem, System.ComponentModel.INotifyPropertyChanged, IComparable<RSStopItem> {

        /// <summary>
        /// Returns an empty list when the interval lasts one second or less, or when
        /// onlyVisibleStops is set and the interval is not longer than ShortestStopToDisplay. The
        /// four only-flags filter candidates here and are also passed on to AddStopToList.
        /// </summary>
        public static List<RSStopItem> ExtractStops(dynamic producingUnit, PreparedProductionDataItem productionData, PreparedIntervalDataItem interval, int amount, bool onlyNoCategory, bool onlyProductionStop, bool onlyScheduled, bool onlyVisibleStops, bool disableCompressedData = false) {

			// The check runs once for the whole type, on the first interval that has schedule
			// instances; later intervals reuse that answer. Intervals without schedule instances
			// leave the flag uncomputed.
			if (!hasCompressedCalculated && interval.ScheduleInstances.Count > 0) {
				// calculate if we have compressed data
				hasCompressed = TypeHelper.PropertyExists(interval.ScheduleInstances.FirstOrDefault(), "ProductionStopData");
				hasCompressedCalculated = true;
			}

			List<RSStopItem> returnList = new List<RSStopItem>();

			// calculate the total interval time
			double shiftIntervalTime = (interval.IntervalEnd - interval.IntervalStart).TotalSeconds;
			if(shiftIntervalTime > 1){//One interval for Oee has the time of one second, neglact these
				if (shiftIntervalTime > interval.ShortestStopToDisplay || !onlyVisibleStops) {
					//if we are using logdata instead of compressed data, we get stops from this (otherwise, the stop list will be empty)
					if ((interval.IsCalculated) && (interval.OEETotalData != null) && interval.OEETotalData.IntervalStart == interval.IntervalStart && interval.OEETotalData.IntervalEnd == interval.IntervalEnd) {

						// get the stop array (compressed) from the current OEE interval data (eg. shift)
						string[] stopSplit = ((string)interval.OEETotalData.StopArray).Split(';');

						// foreach compressed stop in the stop array, do the following
						foreach (string stop in stopSplit) {
							
							#region if-Statement: if there is a stop (stopSplit[0]) and stop[1] has length < 30 or doesn't contain a '-', do the following:
							// then it will at least be 5 chars for "#,#,#" - else it could be just a ';'
							if (stop.Length > 5) {
								// Each entry holds the offset from IntervalStart in seconds, the
								// length in seconds, a comment and an optional stop reason Guid,
								// e.g. "120,45,Jam" gives IntervalStart+120s to
								// IntervalStart+165s.
								string[] stopStat = stop.Split(',');
								if (stopStat.Length >= 3 && !String.IsNullOrEmpty(stopStat[0])) {
									//it seems that some stop data is wrong saved in the data, this is a check
									if ((stopStat[1]).Length < 30 || !stopStat[1].Contains("-")) {

										// calculate the stop type
										DateTime start = interval.IntervalStart.AddSeconds(Double.Parse(stopStat[0]));
										// Double.Parse uses the current culture and throws on
										// non-numeric text; this branch has no handler, so such an
										// exception reaches the caller.
										double stopLength = Double.Parse(stopStat[1]);
										DateTime end = start.AddSeconds(stopLength);
										string comment = stopStat[2];

										// calculate the stop ID
										dynamic stopReason = null;
										if (stopStat.Length >= 4 && !String.IsNullOrEmpty(stopStat[3])) {
											// new Guid throws when the fourth field is not a valid
											// Guid.
											stopReason = producingUnit.Model.GetItem(new Guid(stopStat[3]));
										}

										// With onlyNoCategory, entries that resolved to a stop
										// reason are dropped before a stop is built.
										if (stopReason == null || !onlyNoCategory) {
											// The parsed values travel to CreateStop in the
											// argument slot that the other branches fill with the
											// interval's category.
											dynamic compressedStop = new CompressedStop();
											compressedStop.IntervalStart = start;
											compressedStop.IntervalEnd = end;
											compressedStop.StopReason = stopReason;
											compressedStop.Comment = comment;

											// add stops to the return list
											// check if we need to continue
											if (AddStopToList(returnList, CreateStop(producingUnit, interval, start, end, true, false, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, compressedStop, null, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops)) {
												// Stops parsing the remaining entries once
												// AddStopToList signals that enough stops were
												// collected.
												break;
											}
										}
									}
								}
							}
							#endregion
						}

						// spread the remaining stop time evenly over the micro stops
						if (interval.OEETotalData.NumberOfMicroStops_data > 0) {
							// Remaining stop time is the no-work, stop and setup durations minus
							// what the listed stops already cover, shared evenly, e.g. (600 - 480)
							// / 4 gives four micro stops of 30 s.
							double length = (interval.OEETotalData.NoWorkTimeStopDuration_data + interval.OEETotalData.StopDuration_data + interval.OEETotalData.SetupStopDuration_data - returnList.Sum(x => x.Duration)) / interval.OEETotalData.NumberOfMicroStops_data;
							int index = 0;
							while (index < interval.OEETotalData.NumberOfMicroStops_data) {
								// Every micro stop is placed at IntervalStart with no stop data or
								// reason, so only its length carries information.
								if (AddStopToList(returnList, CreateStop(producingUnit, interval, interval.IntervalStart, interval.IntervalStart.AddSeconds(length), true, false, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, null, null, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops)) {
									break;
								}
								index++;
							}
						}
					} else if (!interval.ExcludeFromOEE && interval.HasSchedule && hasCompressed && interval.ScheduleInstances.Any(x => x.CycleData != "") && !disableCompressedData) {
						#region Normal scenario --> Data from ScheduleInstances
						#region Is Configured linked to a schedule with compressed stops

						// Add Schedules to meassured changover/pause stops					
						foreach (dynamic scheduleInstance in interval.ScheduleInstances) {
							// A failure in one schedule instance is logged and the loop moves on
							// to the next instance.
							try {
								foreach (CompressedStop stop in RSStopItem.GetCompressedStopsFromShift(producingUnit, scheduleInstance)) {
									// Keeps only stops that overlap the interval; the next steps
									// clip them to its bounds, e.g. 07:50–08:10 in an 08:00–16:00
									// interval becomes 08:00–08:10.
									if (stop.IntervalStart < interval.IntervalEnd && stop.IntervalEnd > interval.IntervalStart) {
										if (stop.IntervalEnd > stop.IntervalStart) {

											DateTime intervalStart = stop.IntervalStart;
											DateTime intervalEnd = stop.IntervalEnd;

											if (stop.IntervalStart < interval.IntervalStart) {
												intervalStart = interval.IntervalStart;
											}

											if (stop.IntervalEnd > interval.IntervalEnd) {
												intervalEnd = interval.IntervalEnd;
											}

											// Clipped pieces of one second or less are dropped.
											if ((intervalEnd - intervalStart).TotalSeconds > 1) {
												dynamic setUpStopID = null;
												dynamic noWorkTimeStopID = null;

												// When both apply, the setup reason wins through the
												// ?? in the CreateStop call.
												if (interval.IsSetup) {
													setUpStopID = producingUnit.SetupStopReason;
												}

												if (!interval.HasWorkTime) {
													noWorkTimeStopID = producingUnit.NoActiveWorkTimeStopReason;
												}

												// This break only leaves the stops of the current
												// schedule instance; the outer loop continues with
												// the next instance.
												if (AddStopToList(returnList, CreateStop(producingUnit, interval, intervalStart, intervalEnd, interval.HasSchedule, interval.IsOngoing, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, stop, setUpStopID ?? noWorkTimeStopID, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops))
													break;

											}
										}
									}
								}
							} catch (Exception exp) {
								// The log text includes the raw ProductionStopData and CycleData
								// so the failing input can be inspected.
								Environment.Current.Log.UnhandledException("Error while parsing stops on schedule ID " + scheduleInstance.ID.ToString() + " ProductionStopData=" + scheduleInstance.ProductionStopData + " CycleData=" + scheduleInstance.CycleData, exp, "RSStopItem extract compressed stops");
							}
						}
						#endregion
						#endregion
					} else if ((!onlyNoCategory || interval.Category == null || interval.Category.StopReason == null) && (!onlyScheduled || interval.HasSchedule)) {
						// The whole interval becomes one stop when its category has a stop reason,
						// or when it has no work time and forced stoppage is not disabled.
						if ((interval.Category != null && interval.Category.StopReason != null) || (!interval.HasWorkTime && !RSOEEDataItem.DisableForcedStoppageWhenNoOrder)) {
							// Both thresholds use a strict greater-than here, while the cycle-gap
							// branch below uses greater-or-equal.
							if (((interval.IntervalEnd - interval.IntervalStart).TotalSeconds > interval.ShortestStopToDisplay || !onlyVisibleStops) &&
								((interval.IntervalEnd - interval.IntervalStart).TotalSeconds > interval.ProductionStopThreshold || !onlyProductionStop)) {
								if (!interval.HasWorkTime) {
									// No work time
									dynamic noWorkTimeStopReason = null;
									if (!RSOEEDataItem.DisableForcedStoppageWhenNoOrder) {
										noWorkTimeStopReason = producingUnit.NoActiveWorkTimeStopReason;
									}

									if (!onlyNoCategory || noWorkTimeStopReason == null) {
										// The return value is ignored because this branch adds at
										// most one stop.
										AddStopToList(returnList, CreateStop(producingUnit, interval, interval.IntervalStart, interval.IntervalEnd, interval.HasSchedule, interval.IsOngoing, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, interval.Category, noWorkTimeStopReason, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops);
									}
								} else {
									var setUpStopReason = producingUnit.SetupStopReason;

									// With onlyNoCategory, a setup interval is skipped when the
									// unit has a setup reason, since the stop would carry that
									// reason.
									if (!onlyNoCategory || setUpStopReason == null || !interval.IsSetup) {
										AddStopToList(returnList, CreateStop(producingUnit, interval, interval.IntervalStart, interval.IntervalEnd, interval.HasSchedule, interval.IsOngoing, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, interval.Category, interval.IsSetup ? setUpStopReason : null, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops);
									}
								}
							}
						} else if (interval.Category != null && interval.Category.StopReason == null) {
							// A category without a stop reason still yields one stop for the whole
							// interval, tagged with the setup reason only for setup intervals.
							if (((interval.IntervalEnd - interval.IntervalStart).TotalSeconds > interval.ShortestStopToDisplay || !onlyVisibleStops) &&
								((interval.IntervalEnd - interval.IntervalStart).TotalSeconds > interval.ProductionStopThreshold || !onlyProductionStop)) {

								var setupStopReason = producingUnit.SetupStopReason;

								if (!onlyNoCategory || setupStopReason == null || !interval.IsSetup) {
									AddStopToList(returnList, CreateStop(producingUnit, interval, interval.IntervalStart, interval.IntervalEnd, interval.HasSchedule, interval.IsOngoing, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, interval.Category, interval.IsSetup ? setupStopReason : null, interval.ScheduleInstances), amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops);
								}
							}
						} else if (!interval.DisableCycleSignalStopHandling && (interval.HasWorkTime || !producingUnit.DisableCycleSignalStopHandling)) {
							#region Special scenario --> Stops calculated from the cycles

							// Stops are derived from gaps between cycles, where no cycle covers a
							// span longer than LongestCycleTime.
							var setupStopReason = producingUnit.SetupStopReason;
							DateTime now = RSDateTime.Now;

							if (producingUnit.CycleSignalAction != null &&
								producingUnit.CycleSignalAction.IOInterfaceInput != null &&
								producingUnit.CycleSignalAction.IOInterfaceInput.IOInterface != null &&
								producingUnit.CycleSignalAction.IOInterfaceInput.IOInterface.LastContact != null) {
								// Gaps are measured only up to the IO interface's last contact, so
								// time after the cycle signal stopped arriving is not counted as a
								// stop.
								now = producingUnit.CycleSignalAction.IOInterfaceInput.IOInterface.LastContact;
							}

							// The earlier of interval end and now bounds the latest gap.
							DateTime shiftElapsedTime = interval.IntervalEnd < now ? interval.IntervalEnd : now;

							List<PreparedCycleDataItem> cycles, clampedCycles;
							PreparedCycleDataItem lastCycle;
							GetCyclesForExtractStops(productionData, interval, shiftElapsedTime, out cycles, out clampedCycles, out lastCycle);

							// Without clamped cycles, the earliest reference point lies one
							// LongestCycleTime before the interval start, so a gap from the start
							// counts after the usual delay.
							DateTime tempMin = interval.IntervalStart.AddSeconds(-interval.LongestCycleTime);

							if (clampedCycles.Count > 0) {
								tempMin = clampedCycles[0].IntervalEnd;
							}

							double optimalStopTime = RSOEEDataItem.CalculateStopFromOptimalCycleTime ?
													interval.OptimalCycleTime :
													0.0;

							// Each gap runs from this cycle's end to the start of the cycle
							// handled before it, so the loop walks cycles from latest to earliest.
							DateTime previousStopStart = shiftElapsedTime; //This is to compensate if the current shift has later -cycles

							// The appended reference cycle comes last, so the span between tempMin
							// and the earliest real cycle is also examined.
							cycles.Add(new PreparedCycleDataItem((tempMin, tempMin))); //Add fake cycle so we have an imaginary compliment cycle for the first cycle
							foreach (PreparedCycleDataItem cycleA in cycles) {
								// A gap begins LongestCycleTime after a cycle ends, e.g. cycle end
								// 10:00:00, LongestCycleTime 60 s, next start 10:05:00 gives
								// 10:01:00–10:05:00.
								DateTime start = cycleA.IntervalEnd.AddSeconds(interval.LongestCycleTime);
								DateTime end = previousStopStart;

								// Computed once before trimming; the loop below narrows start and
								// end against each overlapping cycle in list order.
								var overlappingCycles = cycles.Where(x => x.IntervalStart < end && x.IntervalEnd > start).ToList();

								if ((end - start).TotalSeconds > 1 && overlappingCycles.Count > 0) {
									foreach (PreparedCycleDataItem overlappingCycle in overlappingCycles) {
										// A cycle covering the whole gap collapses it to zero
										// length.
										if (overlappingCycle.IntervalStart <= start &&
											overlappingCycle.IntervalEnd >= end) {
											end = start;
											break;
										} else if (overlappingCycle.IntervalEnd > start) {
											start = overlappingCycle.IntervalEnd;
										} else if (overlappingCycle.IntervalStart < end) {
											end = overlappingCycle.IntervalStart;
										}
									}
								}

								if (start < interval.IntervalStart) {
									start = interval.IntervalStart;
								}

								bool stopFound = (end - start).TotalSeconds > 1;

								// For the latest gap only, on a finished interval, a gap that
								// vanished can still be a stop when lastCycle starts too long
								// after this cycle ended.
								if (!stopFound && !interval.IsOngoing && previousStopStart == shiftElapsedTime) {
									//Last stop of the day before going into current shift -> check if we have too long break from the last (-) cycle to shift elapse
									bool tooLongBreakFromLastCycleToShiftElapse = lastCycle != null && (lastCycle.IntervalStart - cycleA.IntervalEnd).TotalSeconds > interval.LongestCycleTime + optimalStopTime;
									DateTime cycleTimeEndFromLastCycle = RSOEEDataItem.CalculateStopFromOptimalCycleTime ?
																		cycleA.IntervalEnd.AddSeconds(interval.OptimalCycleTime) :
																		start;
									if (tooLongBreakFromLastCycleToShiftElapse && cycleTimeEndFromLastCycle < shiftElapsedTime) {
										stopFound = true;
									}
								}

								// This overrides the trimmed start, so the next line clamps it to
								// the interval start again.
								if (RSOEEDataItem.CalculateStopFromOptimalCycleTime) {
									start = cycleA.IntervalEnd.AddSeconds(interval.OptimalCycleTime);
								}

								if (stopFound) {
									start = start >= interval.IntervalStart ? start : interval.IntervalStart;
									double length = (end - start).TotalSeconds;

									bool longerThanVisibleStopThreshold = length >= interval.ShortestStopToDisplay || !onlyVisibleStops;
									bool longerThanProductionStopThreshold = length >= interval.ProductionStopThreshold || !onlyProductionStop;
									if (longerThanVisibleStopThreshold && longerThanProductionStopThreshold) {
										// add a stop
										var newStop = CreateStop(producingUnit, interval, start, end, interval.HasSchedule, interval.IsOngoing && previousStopStart == shiftElapsedTime, interval.LongestCycleTime, interval.ShortestStopToDisplay, interval.ProductionStopThreshold, interval.Category, interval.IsSetup ? setupStopReason : null, interval.ScheduleInstances);
										if (AddStopToList(returnList, newStop, amount, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops)) {
											break;
										}
									}
								}
								// Updated even when no stop was added, so the next, earlier gap
								// ends where this cycle started.
								previousStopStart = cycleA.IntervalStart;
							}

							#endregion
						}
					}
				}
			}

			return returnList;
		}
	}
}
