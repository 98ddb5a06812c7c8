using System.Collections.Generic;
namespace Module.IOInterface.Code {

    public class IOInterfaceLogic {
        /// <summary>
        /// Gets a list of the unit models currently connected
        /// </summary>
        /// <param name="UnitModels">physically connected units</param>
        /// <returns>connected units</returns>
        public static List<IIOUnit> getConnectedUnitList(List<IIOUnit> UnitModels, string[] TakenPorts) {

            // The result holds at most one unit: the loop stops at the first model that answers,
            // so earlier list entries take priority. An empty list is returned when nothing
            // answers.
            List<IIOUnit> result = new List<IIOUnit>();
            foreach (var UnitModel in UnitModels) {
                // A model that throws while probing is skipped, so one faulty model cannot stop
                // the others being tried.
                try {
                    var connectedUnit = UnitModel.testConnection(TakenPorts);
                    if (connectedUnit != null) {
                        // A clone is stored rather than the object testConnection returned.
                        result.Add(connectedUnit.clone());
                        break;
                    }
                } catch (System.Exception) {
                }
            }
            return result;
        }
    }
}
