/*
 * Reads and writes single tags on an OPC DA server whose address and name come from
 * CurrentOPCServer, using one lazily opened Opc.Da.Server connection that every call shares. Reads
 * are throttled per tag ID: the last read time of each tag is kept, and within the tag's refresh
 * interval the cached CurrentValue is returned instead of querying the server. Read and write
 * failures come back as message strings rather than exceptions, while the status check records the
 * error text and rethrows.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;


namespace Component.IOInterface.Devices.OPCServer
{
    public class SinumerikOPCServer : LegacyOPCBase
    {
        /// <summary>
        /// Shared connection, rebuilt whenever it is null or reports not connected.
        /// </summary>
        private Opc.Da.Server _server;
        /// <summary>
        /// Raised on each read exception and reset only when a read returns a non-null value; a
        /// null value leaves it unchanged.
        /// </summary>
        private int ReadErrors;
        /// <summary>
        /// Keyed by the input's ID; an absent entry is treated as the default DateTime, so a tag's
        /// first read always goes to the server.
        /// </summary>
        private Dictionary<Guid, DateTime> LastReadDate = new Dictionary<Guid, DateTime>();
        #region Common Methodes
        /// <summary>
        /// Returns newState's text on success and an error message otherwise, so callers get a
        /// string either way.
        /// </summary>
        public override string WriteValue(object newState, ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem Output)
        {
            try
            {
                Console.WriteLine("----------------- Writing OPC-Tag -------------" + Output.Caption + " to value " + newState.ToString());

                // Resolved at runtime; if Output has no OPCAdress the outer catch turns the
                // failure into the returned message.
                string OPCAdress = ((dynamic)Output).OPCAdress;
                string uri = CurrentOPCServer.ServerAdress.ToString();
                string server = CurrentOPCServer.Name.ToString();
                Opc.URL url = new Opc.URL("opcda://" + uri + "/" + server);
                if (_server == null || !_server.IsConnected)
                {
                    _server = new Opc.Da.Server(new OpcCom.Factory(), url);
                    _server.Connect();
                }

                Opc.Da.ItemValue[] Items = new Opc.Da.ItemValue[1];
                Items[0] = new Opc.Da.ItemValue();
                Items[0].ClientHandle = 1;
                Items[0].ItemName = OPCAdress;
                Items[0].ItemPath = " ";
                Items[0].Value = newState;

                try
                {
                    _server.Write(Items);
                }
                catch (Exception ex)
                {
                    return ex.Message + " error when writing " + ex.InnerException?.Message;
                }
            }
            catch (Exception ex)
            {
                return ex.Message + " " + ex.InnerException?.Message;
            }

            return newState.ToString();
        }

        public override Module.IOInterface.Code.IIOUnit clone()
        {
            // The copy shares the same CurrentOPCServer object but starts with no connection, no
            // error count and no read dates.
            return new SinumerikOPCServer()
            {
                CurrentOPCServer = CurrentOPCServer
            };
        }

        public override string UnitModel { get { return "Sinumerik OPCServer"; } set { } }

        [HandleProcessCorruptedStateExceptions]
        public override string ReadValue(dynamic OPCInput)
        {

            DateTime OPCTagLastRead = new DateTime();
            if(LastReadDate.ContainsKey(OPCInput.ID))
            {
                OPCTagLastRead = LastReadDate[OPCInput.ID];
            }
            // With Refreshrate 500 and a last read at 10:00:00.000, the server is queried only
            // once RSDateTime.Now passes 10:00:00.500; before that the stored CurrentValue is
            // returned.
            if (OPCTagLastRead.AddMilliseconds(OPCInput.Refreshrate) < RSDateTime.Now)
            {
                Console.WriteLine("----------------- Updating OPC-Tag -------------" + OPCInput.Caption);
                // Stamped before reading, so a failed read also waits out the refresh interval
                // before the next attempt.
                UpdateReadDate(OPCInput.ID);
                string OPCAdress = OPCInput.OPCAdress;
                ConnectToOPCServer();
                Opc.Da.Item[] Items = new Opc.Da.Item[1];
                Items[0] = new Opc.Da.Item();
                Items[0].ClientHandle = 1;
                Items[0].ItemName = OPCAdress;
                Items[0].ItemPath = " ";

                try
                {
                    // More than ten counted failures, i.e. the eleventh, triggers a full reconnect
                    // before this read.
                    if (ReadErrors>10)
                    {
                        _server.Disconnect();
                        _server = null;
                        ConnectToOPCServer();
                    }

                    Opc.Da.ItemValueResult[] ItemValues = _server.Read(Items);

                    // Only the first result is looked at; a null value there gives an empty
                    // string.
                    foreach(Opc.Da.ItemValueResult Item in ItemValues)
                    {
                        if(Item.Value!=null)
                        {
                            ReadErrors = 0;
                            return Item.Value.ToString();
                        }
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    ReadErrors++;
                    return ex.Message + " " + ex.InnerException?.Message;
                }
                return "";
            }
            else
            {
                return OPCInput.CurrentValue;
            }
        }
        private void ConnectToOPCServer()
        {
            if (_server == null || !_server.IsConnected)
            {
                string uri = CurrentOPCServer.ServerAdress.ToString();
                string server = CurrentOPCServer.Name.ToString();
                Opc.URL url = new Opc.URL("opcda://" + uri + "/" + server);
                _server = new Opc.Da.Server(new OpcCom.Factory(), url);
                _server.Connect();
            }
        }

        /// <summary>
        /// Adds or overwrites the tag's last read time with the current RSDateTime.
        /// </summary>
        public void UpdateReadDate(Guid ID)
        {
            if (!LastReadDate.ContainsKey(ID))
            {
                LastReadDate.Add(ID, RSDateTime.Now);
            }
            else
            {
                LastReadDate[ID] = RSDateTime.Now;
            }
        }

        #endregion

        /// <summary>
        /// No folders are offered for this server type.
        /// </summary>
        public override List<OPCTagFolder> GetOPCTagFolders()
        {
            return new List<OPCTagFolder>();
        }

        #region CD4 Methodes

        /// <summary>
        /// Fixed identifier for this interface type, built anew on each access.
        /// </summary>
        public override Guid DataInterfaceTypeGuid { get => new Guid("92215314-6a82-4a77-a8ca-092fbcf45084"); }

        public override bool DataInterfaceStatus()
        {
            try
            {
                ConnectToOPCServer();
                // Opens the connection if needed; only the running state counts as connected.
                if (_server.GetStatus().ServerState == Opc.Da.serverState.running)
                {
                    CurrentOPCServer.CurrentStatus = "Connected";
                    return true;
                }
                else
                {
                    CurrentOPCServer.CurrentStatus = "Not connected, no error";
                    return false;
                }
            }
            catch (Exception e)
            {
                // The error text is stored in CurrentStatus before the exception is passed on to
                // the caller.
                CurrentOPCServer.CurrentStatus = "Error\n";
                CurrentOPCServer.CurrentStatus += e.Message;
                throw e;
            }
        }

        #endregion
    }
}
