/*
 * Bridges the host integration manager to Python scripts kept in the data model.
 * GetAllItemsOfType, GetAllTypes and SaveObjects each load the items stored under one fixed type
 * Guid and run the matching script of every item that has EnabledToRun set and that script
 * present, passing this component as the script's context. If no such items exist,
 * GetAllItemsOfType and SaveObjects fall back to scripts stored under fixed Guids, creating
 * placeholder scripts when these are absent. GetAllTypes runs its fixed-Guid script every time.
 * Scripts hand pulled data back by filling ReturnList. InitializeComponent must run first because
 * every other member goes through _system.
 */
using Component;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using Library.Data;
using Library.Data.Interfaces;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandardOrderIntegration
{
    public class IntegrationClass : RSIntegrationManager
    {

        /// <summary>
        /// Resolved on first need by GetAllItemsOfType or GetAllTypes and then kept; SaveObjects
        /// reads this field without resolving it.
        /// </summary>
        IPythonHost pythonHost;

        /// <summary>
        /// Cleared at the start of each GetAllItemsOfType call and returned at its end, so items
        /// added by scripts only live for one pull.
        /// </summary>
        public List<object> returnList = new List<object>();

        /// <summary>
        /// Set only in InitializeComponent; every data and container access below goes through it.
        /// </summary>
        ISystemManager _system;

        //PYTHON GUIDS


        public static Guid ReadFileScriptGuid = new Guid("0449a826-95c3-4554-972b-fdd2e253ed9e"); //Called to get instances to synchronize
        /// <summary>
        /// These fixed ids locate the fallback scripts; RunImportOrderLogic creates both the read
        /// and save scripts when the read script is missing, and RunExportOrderLogic creates the
        /// save script alone.
        /// </summary>
        public static Guid SaveFileScriptGuid = new Guid("e0bfb449-ff1e-4ed0-b541-75ed7fe11c84"); //Called to export saved entities
        public static Guid GetTypesScriptGuid = new Guid("7edce585-d861-45e8-9d68-1a022e718f4f"); //Return list of types which should be serialized


        /// <summary>
        /// Returns a fresh instance with no copied state, so the clone needs its own
        /// InitializeComponent call.
        /// </summary>
        public override IComponent Clone()
        {
            return new IntegrationClass();
        }

        public override string ComponentCaption
        {
            get { return "PythonOrderIntegration"; }
        }

        public override string ComponentDescription
        {
            get { return "Generic Python order integration"; }
        }

        public override Guid ComponentId
        {
            // Builds a new Guid from a constant string on each call, so every call yields an equal
            // value.
            get { return new Guid("5FF13A0B-575F-4C74-BC16-C1291839685C"); }
        }


        /// <summary>
        /// The setter swaps the list object; GetAllItemsOfType then clears and returns whichever
        /// list is current.
        /// </summary>
        public List<object> ReturnList {
            get { return returnList; }
            set { returnList = value; } 
        }

        /// <summary>
        /// Returns a new empty item on each call; scripts receive this component and can fill such
        /// items and add them to ReturnList.
        /// </summary>
        public OrderOperationImport GetOrderImportItem()
        {
            return new OrderOperationImport();
        }


        /// <summary>
        /// Flat shape for imported order lines; GetAllTypes always puts this type first in its
        /// result, and Quantity is carried as text.
        /// </summary>
        public class OrderOperationImport
        {
            public string OrderNumber { get; set; }
            public string Quantity { get; set; }
            public DateTime PlannedStartDate { get; set; }
            public DateTime PlannedFinishedDate { get; set; }
            public string ArticleNumber { get; set; }
            public string ArticleName { get; set; }
            public string PlanningGroup { get; set; }

            public string Field1 { get; set; }
            public string Field2 { get; set; }
            public string Field3 { get; set; }
            public string Field4 { get; set; }
            public string Field5 { get; set; }
            public string Field6 { get; set; }
            public string Field7 { get; set; }
            public string Field8 { get; set; }
            public string Field9 { get; set; }
            public string Field10 { get; set; }
        }

        

        public override List<object> GetAllItemsOfType(List<Guid> TypeGuids)
        {
            IDataModel model = (IDataModel)((IServerClient)_system.ServerClient).GetDataModel();

            var records = model.GetItems(new Guid("8beb37bf-b359-4664-98f9-d996179a3031"), true);

            if (pythonHost == null)
            {
                pythonHost = _system.Container.Resolve<IPythonHost>();
            }


            // Taken once before the loop so every record's interval is measured against the same
            // moment.
            DateTime now = RSDateTime.Now;

            returnList.Clear();

            // When there are no records, no Save happens and only the fixed-Guid read script path
            // runs.
            if (records.Count > 0)
            {
                foreach (dynamic record in records)
                {
                    if (record.EnabledToRun && record.GetAllItemsOfTypeScript != null)
                    {

                        // The test is strict: with LastRunDate 10:00:00 and IntervalInSeconds 30,
                        // a check at 10:00:45 runs the script, one at exactly 10:00:30 does not.
                        if ((now - record.LastRunDate).TotalSeconds > record.IntervalInSeconds)
                        {
                            DateTime startTime = RSDateTime.Now;
                            try
                            {

                                _log.Debug("Running load all data script Python-Script " + record.Caption, "PythonIntegration");
                               
                                // The script's return value only becomes the record's Message;
                                // pulled items must arrive through ReturnList.
                                object result = pythonHost.ExecuteExpression(record.GetAllItemsOfTypeScript.Code.Value, this);
                                if (result != null)
                                {
                                    record.Message = result.ToString();
                                }

                                record.LastRunOk = true;
                            }
                            catch (Exception ex)
                            {
                                // Catching per record lets the other records still run, and the
                                // failure text is kept on the record.
                                _log.Error("Error while running integration " + record.Caption, ex, "PythonIntegration");
                                record.Message = ex.Message;
                                record.LastRunOk = false;
                            }
                            // Set after success and failure alike, so a failed record also waits a
                            // full interval before its next attempt.
                            record.LastRunDate = RSDateTime.Now;
                            // Duration in seconds, measured from startTime, which is taken just
                            // before the script runs.
                            record.LastRunTime = (RSDateTime.Now - startTime).TotalSeconds;




                        }


                    }

                }

                // Saves all loaded records together, including those skipped this pass, persisting
                // the run status fields set above.
                model.Save(records);
            }
            else
            {
                RunImportOrderLogic();
            }

            return returnList;
        }


        /// <summary>
        /// Resolves its own host and model on each call instead of using the cached field; any
        /// exception is logged and not rethrown, so GetAllItemsOfType still returns returnList.
        /// </summary>
        private void RunImportOrderLogic()
        {
            try
            {
                IPythonHost pythonHost = _system.Container.Resolve<IPythonHost>();
                IDataModel model = ((IServerClient)_system.ServerClient).GetDataModel() as IDataModel;


                if (pythonHost != null && model != null)
                {

                    dynamic ReadFileScript = model.GetItem(ReadFileScriptGuid);


                    if (ReadFileScript != null)
                    {

                        _log.Debug("Running load all data script Python-Script specific script integration, Script GUID " + ReadFileScriptGuid.ToString(), "PythonIntegration");
                        // The result is discarded; this script contributes only through
                        // ReturnList.
                        pythonHost.ExecuteExpression(ReadFileScript.Code.Value, this);

                    }
                    else
                    {

                        // Saving the placeholder means the next call finds the read script and
                        // runs it instead of creating it again.
                        dynamic newScript = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSPythonScript);
                        newScript.ID = ReadFileScriptGuid;
                        newScript.Name = "GetAllItemsOfTypeScript";
                        newScript.Namespace = "ALNEVIO.PythonOrderIntegration";
                        newScript.Code.Value = "#Runs when GetAllItemsOfType method is called every 10s, item is the PythonOrderIntegration component with item.ReturnList<object> property.\nThat property is returned to the IntegrationManager each run and should be filled in with items to integrate.";
                        model.Save(newScript);


                        // The save script is created here too, so the fixed-Guid export path can
                        // find it later.
                        newScript = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSPythonScript);
                        newScript.ID = SaveFileScriptGuid;
                        newScript.Name = "SaveObjectsScript";
                        newScript.Namespace = "ALNEVIO.PythonOrderIntegration";
                        newScript.Code.Value = "#Runs when an IRSProxyItem that has SaveEntityOverride gets saved. item is the PythonOrderIntegration component and object is a List<object> of the entities being saved ";
                        model.Save(newScript);




                    }

                }
            }

            catch (Exception ex)
            {


                _log.Error("Error while running specific script integration, Script GUID " + ReadFileScriptGuid.ToString(), ex, "PythonIntegration");

            }
        }


        /// <summary>
        /// Result order: OrderOperationImport, then types from the fixed-Guid script, then types
        /// from each enabled record's script.
        /// </summary>
        public override List<Type> GetAllTypes()
        {
            List<Type> allTypes = new List<Type>();
            allTypes.Add(typeof(OrderOperationImport));
           
            // Runs on every call regardless of how many records exist, unlike the fallback in
            // GetAllItemsOfType.
            allTypes.AddRange(RunGetAllTypesLogic());

            var records = ((IDataModel)((IServerClient)_system.ServerClient).GetDataModel()).GetItems(new Guid("8beb37bf-b359-4664-98f9-d996179a3031"), true);

            if (pythonHost == null)
            {
                pythonHost = _system.Container.Resolve<IPythonHost>();
            }


            // There is no interval check here; every enabled record with a types script runs on
            // each call.
            foreach (dynamic record in records)
            {
                try
                {
                    if (record.EnabledToRun && record.GetAllTypesScript != null)
                    {
                        _log.Debug("Running load all types script Python-Script " + record.Caption, "PythonIntegration");
                        var types = pythonHost.ExecuteExpression(record.GetAllTypesScript.Code.Value, this);


                        // Only a List<Type> result is merged; any other return value is ignored
                        // without a log entry.
                        if (types != null && types is List<Type>)
                        {
                            allTypes.AddRange(types);
                        }


                    }
                }
                catch (Exception ex)
                {
                    // Catching per record keeps one failing script from stopping the others.
                    record.Message = ex.Message;
                    record.LastRunOk = false;
                    _log.Error("Error while getting types for integration " + record.Caption, ex, "PythonIntegration");

                }
            }

            return allTypes;

        }


        /// <summary>
        /// Returns an empty list when the host or model cannot be obtained, when the script is
        /// missing (after creating a placeholder), or when anything throws.
        /// </summary>
        private List<Type> RunGetAllTypesLogic()
        {
            List<Type> types = new List<Type>();
            try
            {
                IPythonHost pythonHost = _system.Container.Resolve<IPythonHost>();
                IDataModel model = ((IServerClient)_system.ServerClient).GetDataModel() as IDataModel;


                if (pythonHost != null && model != null)
                {

                    dynamic ReadFileScript = model.GetItem(GetTypesScriptGuid);

                    if (ReadFileScript != null)
                    {

                        _log.Debug("Running all types specific script integration, Script GUID" + GetTypesScriptGuid.ToString(), "PythonIntegration");
                        var returned = pythonHost.ExecuteExpression(ReadFileScript.Code.Value, this);



                        // Same filter as GetAllTypes: a result other than List<Type> adds nothing.
                        if (returned != null && returned is List<Type>)
                        {
                            types.AddRange(returned);
                        }

                    }
                    else
                    {

                        // Creates the types script so later calls run it instead of creating it
                        // again.
                        dynamic newScript = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSPythonScript);
                        newScript.ID = GetTypesScriptGuid;
                        newScript.Name = "GetAllTypesScript";
                        newScript.Namespace = "ALNEVIO.PythonOrderIntegration";
                        newScript.Code.Value = "#Runs when GetAllTypes method is called at the beginning of server start, item is the PythonOrderIntegration component. Script Should return List<Type>.";
                        model.Save(newScript);




                    }

                }
            }

            catch (Exception ex)
            {


                _log.Error("Error while getting types for specific script integration, Script GUID" + GetTypesScriptGuid.ToString(), ex, "PythonIntegration");

            }



            return types;

        }

        public override List<ComponentSetting> GetDefaultComponentSettings()
        {
            // The component declares no settings.
            return new List<ComponentSetting>();
        }

        /// <summary>
        /// The base class keeps its own state; the system manager is also stored for this class's
        /// data and container access.
        /// </summary>
        public override void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            base.InitializeComponent(system, settings, installationID);
            _system = system;



        }


        public override void SaveObjects(List<object> InstancesToSave)
        {

            // An empty list returns at once: no records load and no script runs.
            if (InstancesToSave.Count > 0)
            {
                var records = ((IDataModel)((IServerClient)_system.ServerClient).GetDataModel()).GetItems(new Guid("8beb37bf-b359-4664-98f9-d996179a3031"), true);


                if (records.Count > 0)
                {
                    foreach (dynamic record in records)
                    {
                        try
                        {
                            // No interval check applies; each enabled record with a save script
                            // receives this component and the full list of instances.
                            if (record.EnabledToRun && record.SaveobjectScript != null)
                            {

                                _log.Information("Running save data script Python-Script " + record.Caption+ " instances count "+InstancesToSave.Count, "PythonIntegration");
                                pythonHost.ExecuteExpression(record.SaveobjectScript.Code.Value, this, InstancesToSave);

                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is kept on the record and logged, and the loop moves on to
                            // the next record.
                            record.Message = ex.Message;
                            record.LastRunOk = false;
                            _log.Error("Error while saving entities integration " + record.Caption, ex, "PythonIntegration");
                        }


                    }
                }
                else
                {
                    // Used only when no records exist, mirroring the fallback in
                    // GetAllItemsOfType.
                    RunExportOrderLogic(InstancesToSave);
                }


            }
        }


        /// <summary>
        /// Resolves its own host and model per call; exceptions are logged and not rethrown to the
        /// caller of SaveObjects.
        /// </summary>
        private void RunExportOrderLogic(List<object> parameter)
        {
            try
            {
                IPythonHost pythonHost = _system.Container.Resolve<IPythonHost>();
                IDataModel model = ((IServerClient)_system.ServerClient).GetDataModel() as IDataModel;


                if (pythonHost != null && model != null)
                {

                    dynamic SaveFileScript = model.GetItem(SaveFileScriptGuid);

                    if (SaveFileScript != null)
                    {

                        _log.Information("Running save data script specific script integration, Script GUID" + SaveFileScriptGuid.ToString() + " instances count " + parameter.Count.ToString(), "PythonIntegration");
                        // The instance list is passed as an extra argument after this component.
                        pythonHost.ExecuteExpression(SaveFileScript.Code.Value, this, parameter);

                    }
                    else
                    {

                        // Only the save script is created here; the read and types scripts are
                        // created by their own fallback methods.
                        dynamic newScript = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSPythonScript);
                        newScript.ID = SaveFileScriptGuid;
                        newScript.Name = "SaveObjectsScript";
                        newScript.NameSpace = "ALNEVIO.PythonOrderIntegration";
                        newScript.Code.Value = "#Runs when an IRSProxyItem that has SaveEntityOverride gets saved. item is the PythonOrderIntegration component and object is a List<object> of the entities being saved ";

                        model.Save(newScript);




                    }

                }
            }

            catch (Exception ex)
            {


                _log.Error("Error while saving entities for specific script integration, Script GUID" + SaveFileScriptGuid.ToString(), ex, "PythonIntegration");

            }
        }

    }
}
