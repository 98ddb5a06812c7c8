/*
 * Runs a polling loop that wakes every ten seconds until the environment reports shutdown, and
 * does work only once the framework is initialized. Each pass reloads the IOInterface settings for
 * the current user and terminal. It then asks IOInterfaceLogic for connected units, passing the
 * port names of units already held in _interfaceList. A reported unit whose ID is not yet held is
 * looked up on the model server, or created there with a random unused ID and one input and one
 * output record per channel. The unit is then wrapped in an IOInterfaceUnit, its events are wired
 * to this runner's handlers, and it is added to _interfaceList, the shared state that later passes
 * read.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Module.IOInterface.Code
{
    /// <summary>A class which finds an IOInterface unit and create a corresponding object in the FW</summary>                                                                                     
    public partial class IOInterfaceClientRunner
    {
        /// <summary>Searches for connected IOInterface on startup</summary>
        public void SearchForIOInterface()
        {
            // This outer try has an empty catch, so any exception that escapes the inner handler
            // ends the loop and the method returns without notice.
            try
            {
                // Shutdown is checked only once per pass, so it takes effect after the current
                // pass and its ten-second sleep finish.
                while (!_environment.ShuttingDown)
                {
                    try
                    {
                        // Until the framework is initialized, a pass does nothing but sleep.
                        if (_environment.FrameworkInitialized)
                        {
                            // _model is cached on the first initialized pass; the input and output
                            // records below use _model, while every other call goes through
                            // _environment.Model.
                            if (_model == null)
                            {
                                _model = _environment.Model;
                            }
                            // The settings kept are those owned by the current user that have no
                            // terminal, plus those bound to the current terminal; if the terminal
                            // item is null, only the user's terminal-less settings remain.
                            var currentUser = _environment.CurrentUser;

                            // Get the current terminal
                            var currentTerminal = _environment.Model.GetItem(_environment.TerminalID);

                            // Get all IOInterfaceSettings from the data model server
                            IOInterfaceSettings = _environment.Model.GetItems(RSEntityTypes.RSIOInterfaceSetting, true).Cast<dynamic>().Where(x => (bool)((x.User == currentUser && x.Terminal == null) || (currentTerminal != null && x.Terminal == currentTerminal))).Cast<IRSProxyItem>().ToList();

                            // The counter is incremented atomically, and every 30th pass (roughly
                            // five minutes at a ten-second sleep) emits the periodic debug
                            // messages below.
                            System.Threading.Interlocked.Increment(ref _numberOfIOInterfaceChecks);
                            if (_numberOfIOInterfaceChecks % 30 == 0)
                            {
                                _log.Debug("Searching for IOInterface", "IOInterface");
                            }

                            // This empty list is replaced by the result of getConnectedUnitList
                            // further down.
                            List<IIOUnit> allConnectedUnits = new List<IIOUnit>();
                            List<IIOUnit> availableClients = new List<IIOUnit>();
                            List<string> serialPorts = new List<string>();
                            availableClients.AddRange(GetAvailableClients());
                            // The port names of units already held are passed to
                            // getConnectedUnitList together with the available clients.
                            foreach (IOInterfaceUnit existingUnits in _interfaceList)
                            {
                                serialPorts.Add(existingUnits.CurrentIOInterface.GetPortName());
                            }

                            allConnectedUnits = IOInterfaceLogic.getConnectedUnitList(availableClients, serialPorts.ToArray());

                            // This message is logged on every pass while nothing is connected or
                            // held, whereas the count message appears only on every 30th pass.
                            if (allConnectedUnits.Count == 0 && _interfaceList.Count == 0)
                            {
                                _log.Debug("No IOInterfaces found", "IOInterface");
                            }
                            else if (_numberOfIOInterfaceChecks % 30 == 0)
                            {
                                _log.Debug(string.Format("Number of connected interfaces: {0}", allConnectedUnits.Count + _interfaceList.Count), "IOInterface");
                            }

                            foreach (IIOUnit connectedUnit in allConnectedUnits)
                            {
                                bool existsInCollection = false;

                                // Check if existing IOInterface is in the current list already
                                foreach (IOInterfaceUnit currentUnit in _interfaceList)
                                {
                                    // Units are matched by IOInterfaceID, so a unit that is
                                    // already held logs its ID on each pass in which it is
                                    // reported again.
                                    if (currentUnit.CurrentIOInterface.IOInterfaceID == connectedUnit.IOInterfaceID)
                                    {
                                        _log.Debug(string.Format("Current IOInterface is: {0}", currentUnit.CurrentIOInterface.IOInterfaceID), "IOInterface");
                                        existsInCollection = true;
                                        break;
                                    }
                                }

                                if (!existsInCollection) // Searching for IOInterface on serverr
                                {
                                    long iOInterfaceID = 0;
                                    IRSProxyItem ioInterface = null;
                                    // Up to five tries re-read the ID from the unit and search
                                    // every RSIOInterface item on the server for a matching
                                    // IdNumber; the loop stops early once a match is found.
                                    for (int i = 0; i < 5 && ioInterface == null; i++)
                                    {
                                        iOInterfaceID = connectedUnit.getIOInterfaceID();
                                        _log.Information(string.Format("Found IOInterface with ID: {0} Try number: {1}", iOInterfaceID, i + 1), "IOInterface");
                                        ioInterface = _environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).
                                                                Where(x => ((dynamic)x).IdNumber == iOInterfaceID).
                                                                FirstOrDefault();
                                    }

                                    // A new server record is created only when all five lookups
                                    // found no match.
                                    if (ioInterface == null)
                                    {
                                        _log.Information("IOInterface not found on server. Creating new IOInterface.", "IOInterface");

                                        // The new item is created here but saved only after its
                                        // ID, name and model are set below.
                                        dynamic newIOInterface = _environment.Model.CreateNew(RSEntityTypes.RSIOInterface);

                                        Random random = new Random();
                                        int newID = random.Next(MAX_ID);
                                        bool idIsFree = false;
                                        // The loop ends only once newID matches no RSIOInterface
                                        // on the server, so "idIsFree" is then true.
                                        // The draw above is always replaced by at least one new
                                        // draw, and every candidate lies in 0 to MAX_ID - 1.
                                        while (!idIsFree)
                                        {
                                            newID = random.Next(MAX_ID);
                                            idIsFree = _environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).Where(i => ((dynamic)i).IdNumber == newID).Count() == 0;
                                        }

                                        newIOInterface.IdNumber = newID; // When creating new IOInterface server it has to identify the unit
                                        newIOInterface.Name = connectedUnit.GetName();
                                        newIOInterface.IOInterfaceModel = connectedUnit.UnitModel;

                                        _environment.Model.Save(newIOInterface); // Save changes to server

                                        // One input record is made per channel index, 0 to
                                        // NumberOfInputs - 1, with IdNumber set to that index.
                                        // InputNames, and InputTypes when used, must hold at least
                                        // NumberOfInputs entries; otherwise the indexing throws
                                        // and the catch below ends this pass.
                                        for (int i = 0; i < connectedUnit.NumberOfInputs; i++)
                                        {
                                            dynamic input = null;
                                            // When DefinedInputtypes is set, each input uses its
                                            // own entity type from InputTypes[i]; otherwise every
                                            // input is a plain RSIOInterfaceInput.
                                            if (connectedUnit.DefinedInputtypes)
                                            {
                                                input = _model.CreateNew(connectedUnit.InputTypes[i]);
                                            }
                                            else
                                            {
                                                input = _model.CreateNew(RSEntityTypes.RSIOInterfaceInput);
                                            }
                                            input.IdNumber = i;
                                            input.IOInterface = newIOInterface;
                                            input.Name = connectedUnit.InputNames[i];

                                            _model.Save(input); // Save changes to server
                                        }
                                        // Outputs are always created as RSIOInterfaceOutput, each
                                        // named from OutputNames[i].
                                        for (int i = 0; i < connectedUnit.NumberOfOutputs; i++)
                                        {
                                            dynamic output = _model.CreateNew(RSEntityTypes.RSIOInterfaceOutput);
                                            output.IdNumber = i;
                                            output.IOInterface = newIOInterface;
                                            output.Name = connectedUnit.OutputNames[i];

                                            _model.Save(output); // Save changes to server
                                        }

                                        // The new ID is written back to the unit so that later
                                        // calls to getIOInterfaceID on it return the ID of the
                                        // saved server record.
                                        connectedUnit.setIOInterfaceID(newIOInterface.IdNumber);
                                        ioInterface = newIOInterface;

                                    }

                                    // The event handlers are attached and the server record is
                                    // assigned before the unit joins _interfaceList.
                                    _log.Information("Starting IOInterface integration", "SearchForIOInterface");
                                    IOInterfaceUnit unit = new IOInterfaceUnit(connectedUnit, _log, _dispatcherHelper, _environment); // IOInterfaceUnit connects classes

                                    // Subscribe to events
                                    unit.LostConnectionTrigger += new LostConnection(newUnit_LostConnectionTrigger);
                                    unit.InputStatus += new IOInterfaceInputStatusEvent(NewUnit_InputStatus);
                                    unit.IOInterfaceInputTrigger += new IOInterfaceInputTriggerEvent(ExecuteIOInterfaceInputTrigger);

                                    unit.IOInterface = ioInterface;

                                    // Once added, the unit is found by the ID check on later
                                    // passes, and its port name is included in the list passed to
                                    // getConnectedUnitList.
                                    _interfaceList.Add(unit);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // If logging itself fails, that failure is swallowed so the loop
                        // continues.
                        try { _log.UnhandledException(e, "SearchForIOInterface"); }
                        catch { }
                    }

                    // The ten-second pause also follows a pass that failed, so errors repeat at
                    // most once per interval.
                    Thread.Sleep(10000);
                }
            }
            catch { }
        }
    }
}
