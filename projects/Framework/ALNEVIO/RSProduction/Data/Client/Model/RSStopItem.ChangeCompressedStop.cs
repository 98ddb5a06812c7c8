/*
 * Reclassifies a compressed stop stored inside a shift's stop text, then queues a script job that
 * carries the change. ChangeCompressedStop finds the shift covering this item's start and locates
 * the stop's ';'-separated entry by its offset in seconds from the shift start. It updates the
 * stop's reason, station and comment, writes the re-serialized entry back into the shift and saves
 * it. It then saves a new job whose Parameters text is a hand-built JSON-style object, with
 * EscapeParameterValue guarding the comment.
 */
using DataRepositoryShared;
using System;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    partial class RSStopItem
    {
        private void ChangeCompressedStop(object stopReason, object station, string comment)
        {
            // The shift's interval includes its start and excludes its end, so a stop starting
            // exactly at a shift boundary belongs to the later shift.
            dynamic shift = shiftInstances.FirstOrDefault(x => x.IntervalStart <= IntervalStart && x.IntervalEnd > IntervalStart);
            if (shift != null)
            {
                string currentStopString = shift.ProductionStopData.ToString();
                var stops = currentStopString.Split(';').ToList();
                // The offset is rounded to whole seconds, so a stop 90.4 s after shift start gives
                // "90". The entry is then the first one whose text begins with that value.
                string currentStopStart = Math.Round((((CompressedStop)_CategorizedStop).IntervalStart - shift.IntervalStart).TotalSeconds, 0).ToString();
                string stop = stops.FirstOrDefault(x => x.StartsWith(currentStopStart));
                dynamic pythonScriptModel = Model.GetItem(new Guid("83d04abf-e46a-4220-8a02-6e052b82642c"));
                // The stop text is changed only when both the entry and the script item exist.
                // Otherwise nothing is saved and one of the exceptions below is thrown.
                if (stop != null && pythonScriptModel != null)
                {
                    ((CompressedStop)_CategorizedStop).StopReason = stopReason;
                    ((CompressedStop)_CategorizedStop).Station = station;
                    ((CompressedStop)_CategorizedStop).Comment = comment;
                    // String.Replace swaps every occurrence of the old entry text. The shift is
                    // saved before the job is created.
                    shift.ProductionStopData = shift.ProductionStopData.ToString().Replace(stop, ((CompressedStop)_CategorizedStop).ToCompressedString(shift));
                    Model.Save(shift);

                    // Create new pythonscript and add shiftInstanceID param
                    dynamic newPythonScript = Model.CreateNew(RSEntityTypes.RSPythonScriptJob);
                    newPythonScript.PythonScript = pythonScriptModel;
                    newPythonScript.User = Model.GetItem(RSInstances.RSSystemServicesUser);

                    // All values are written as quoted strings. Each pair but the last ends in " ,
                    // ", so the comment pair closes the list unless optional pairs follow.
                    newPythonScript.Parameters = "{ ";
                    string shiftInstanceIdParam = "\"shiftInstanceID\" : \"" + shift.ID.ToString() + "\" , ";
                    newPythonScript.Parameters += shiftInstanceIdParam;
                    // Add start offset param
                    string startOffsetParam = "\"startOffset\" : \"" + Math.Round((((CompressedStop)_CategorizedStop).IntervalStart - shift.IntervalStart).TotalSeconds, 0).ToString() + "\" , ";
                    newPythonScript.Parameters += startOffsetParam;
                    // Add length param
                    string lengthParam = "\"length\" : \"" + Duration.ToString() + "\" , ";
                    newPythonScript.Parameters += lengthParam;
                    // Add comment param
                    string commentParam = "\"comment\" : \"" + EscapeParameterValue(((CompressedStop)_CategorizedStop).Comment) + "\"";
                    newPythonScript.Parameters += commentParam;
                    // Optional pairs add their own leading separator, so no trailing comma is left
                    // before the closing brace.
                    if (((CompressedStop)_CategorizedStop).StopReason != null)
                    {
                        // Add stopReasonId param
                        newPythonScript.Parameters += " , ";
                        string stopReasonIdParam = "\"stopReasonID\" : \"" + ((CompressedStop)_CategorizedStop).StopReason.ID.ToString() + "\"";
                        newPythonScript.Parameters += stopReasonIdParam;
                    }
                    if (((CompressedStop)_CategorizedStop).Station != null)
                    {
                        // Add station param
                        newPythonScript.Parameters += " , ";
                        string stationParam = "\"station\" : \"" + ((CompressedStop)_CategorizedStop).Station.ID.ToString() + "\"";
                        newPythonScript.Parameters += stationParam;
                    }
                    newPythonScript.Parameters += " }";
                    Model.Save(newPythonScript);
                    return;
                }
                // A missing stop entry is reported in preference to a missing script.
                if (stop == null)
                    throw new InvalidOperationException("Could not find stop in compressed stopstring");
                throw new InvalidOperationException("Could not find pythonscript in installation");
            }
            throw new InvalidOperationException("Could not find shift with compressed stop");
        }

        private static string EscapeParameterValue(object value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again.
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
