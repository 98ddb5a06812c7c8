/*
 * Turns data-model items that have no version file yet into zipped XML snapshots of the model's
 * entities, polling in the background. InitializeComponent reads the output folder and script id
 * from the settings, then starts one background worker. DoWork loops forever: each pass it picks
 * the items whose FileCreated flag is false and builds the entity list, either from a Python
 * script item or from every model item. It serializes that list to XML, writes a zip named by
 * timestamp ticks, and marks and saves the item. A failed pass is logged, and the loop waits 60
 * seconds before the next one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI;
using Library.Data;
using Library.Data.Interfaces;
using Microsoft.Practices.Unity;

namespace Component.MasterVersion
{
    public class VersionCreator : IComponent
    {
        #region Properties


        private ISystemManager _system;
        private Thread WorkerThread;
        /// <summary>
        /// InitializeComponent replaces these defaults with setting values. The location is used as
        /// a raw prefix of the zip path, so it needs its trailing separator.
        /// </summary>
        private string MasterVersionLocation = @"c:\temp\";
        private string PythonScriptGuidString = "46981567-3d4f-4767-a356-bc3818607c75";
        

        #endregion

        #region IComponent methods
        private ILog _log;
        /// <summary>
        /// The clone has no settings and no thread, so it does nothing until InitializeComponent is
        /// called on it.
        /// </summary>
        public IComponent Clone()
        {
            return new VersionCreator();
        }

        
        public string ComponentCaption
        {
            get { return "RSProduction Master VersionCreator"; }
        }
        public string ComponentDescription
        {
            get { return "Creates versions of master"; }

        }

        public System.Guid ComponentId
        {
            get { return new System.Guid("e5b69149-fa97-4dbf-a252-cc817dec085e"); }
        }

        /// <summary>
        /// These Ids are the keys InitializeComponent looks up, so a change here must also be made
        /// there.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>()
            {
                new ComponentSetting() {ComponentID = this.ComponentId, Id =  new System.Guid("c9ebc224-c7cf-46fa-bd0e-f13cd139c02d"), SettingName =  "VersionURL", Value=@"C:\Temp\" },
                new ComponentSetting() {ComponentID = this.ComponentId, Id =  new System.Guid("93262000-cf3e-4721-80c1-daa4835dbc33"), SettingName =  "PythonScriptGuid", Value=@"46981567-3d4f-4767-a356-bc3818607c75" }
            };
        }
        /// <summary>
        /// A setting whose Id is absent yields null. A new thread starts only if none exists or the
        /// last one has ended, so repeated calls update the fields without starting a second loop.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings,  long InstallationID)
        {
            _system = system;
            _log = system.Log;
            this.MasterVersionLocation = settings.Where(x => x.Id == new System.Guid("c9ebc224-c7cf-46fa-bd0e-f13cd139c02d")).Select(x => x.Value).FirstOrDefault();
            this.PythonScriptGuidString = settings.Where(x => x.Id == new System.Guid("93262000-cf3e-4721-80c1-daa4835dbc33")).Select(x => x.Value).FirstOrDefault();
            if (this.WorkerThread == null || !this.WorkerThread.IsAlive)
            {
                this.WorkerThread = new Thread(new ThreadStart(this.DoWork));
                this.WorkerThread.IsBackground = true;
                WorkerThread.Start();
            }
        }
        #endregion
        
        public void DoWork()
        {
            _log.Information("Starting VersionCreator WorkerThread", this.GetType().Name);
            while (true)
            {
                try
                {
                    //Getting Datamodel
                    IDataModel DataModel = (IDataModel)((IServerClient)_system.ServerClient).GetDataModel();
                    // Both are fetched again on each pass.
                    IPythonHost PythonHost = _system.Container.Resolve<IPythonHost>();

                    //foreach model item without a version file
                    foreach (var item in DataModel.GetItems(new System.Guid("d98b2420-a6b2-466f-9eeb-49468518b092"), true).Where(x => !((dynamic)x).FileCreated).ToList<dynamic>())
                    {
                        _log.Information("Creating version " + item.Name);
                        //get script that will run before serialization
                        dynamic BeforeSerializationItem = DataModel.GetItem(new System.Guid(this.PythonScriptGuidString));

                        //pull out RSEntities
                        DataConverter converter = new DataConverter(DataModel.EmptyTypes, new SerializeHelper());

                        List<RSEntity> entitystocompile;
                        // The script's code runs with this component passed in, and its result
                        // becomes the entity list. Without the script, all model items go into the
                        // version.
                        if (BeforeSerializationItem != null)
                        {
                            entitystocompile = converter.UnBoxItemsToList(PythonHost.ExecuteExpression(BeforeSerializationItem.Code.Value, this));
                        }
                        else
                        {
                            entitystocompile = converter.UnBoxItemsToList(DataModel.GetAllItems());
                        }
                        //Convert RSEntities to Xml
                        System.DateTime timestamp = RSDateTime.Now;
                        // The ticks name both the zip and its inner entry. For example, ticks
                        // 638000000000000000 give 638000000000000000.zip holding
                        // 638000000000000000.xml.
                        string UniqueKey = timestamp.Ticks.ToString();
                        string FullZipPath = this.MasterVersionLocation + UniqueKey + ".zip";
                        string FileName = UniqueKey + ".xml";
                        string xmlstring = new Library.DataRepositoryShared.Xml.XmlSerializer().ToXml("RSEntity", entitystocompile, 1);
                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            // Disposing the archive writes the zip's central directory, so the
                            // copy to disk must come after this block. leaveOpen true keeps
                            // memoryStream usable for that copy.
                            using (var archive = new System.IO.Compression.ZipArchive(memoryStream, System.IO.Compression.ZipArchiveMode.Create, true))
                            {
                                using (var entryStream = archive.CreateEntry(FileName).Open())
                                using (var streamWriter = new System.IO.StreamWriter(entryStream))
                                {
                                    streamWriter.Write(xmlstring);
                                }
                            }
                            using (var fileStream = new System.IO.FileStream(FullZipPath, System.IO.FileMode.Create))
                            {
                                // Writing left the position at the end, so the stream is rewound
                                // to copy from the start.
                                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                                memoryStream.CopyTo(fileStream);
                            }
                        }
                        // FileName stores the key without extension. Setting FileCreated excludes
                        // the item from later passes.
                        item.FileName = UniqueKey;
                        item.CreateDate = timestamp;
                        item.FileCreated = true;
                        DataModel.Save(item);
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception ends the rest of the pass. Items not yet saved are retried on
                    // the next pass.
                    _log.UnhandledException(ex, this.GetType().Name);
                    System.Console.WriteLine(ex.Message);
                }
                Thread.Sleep(60000);
            }
        }
    }
}
