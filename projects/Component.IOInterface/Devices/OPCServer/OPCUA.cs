/*
 * Connects to an OPC UA server through the Unified Automation client library and maps the
 * program's data-interface input items onto server nodes, so they can be read, written and
 * watched. Connect builds one process-wide application instance and a per-object session. Each
 * item's text address is turned into a NodeId by ExtractNodeId. Items are watched through a pool
 * of subscriptions grouped by publishing interval. Each monitored item carries its input item as
 * UserData, which is how data changes, deletions and errors find their way back to that item.
 * Connection status events stamp lastStatusChange, which Connect and VerifySubscription use to
 * decide when to rebuild the session or retry a stuck subscription.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Win32;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection; 
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using UnifiedAutomation.UaBase;
using UnifiedAutomation.UaClient;

namespace Component.IOInterface.Devices.OPCServer
{
	public class OPCUA : DataInterfaceBase
	{
		/// <summary>
		/// Counts lookups of namespaces missing from the server, so ExtractNodeId reloads the
		/// namespace table only on the first miss and every hundredth after it.
		/// </summary>
		private int nameSpaceErrorCounter;

		public void TriggerConnectedOPCInputs(OPCUAInputItem inputItem, DateTime serverDate)
		{
			// An input ID that is not in the item list is ignored, and no connected inputs are
			// triggered.
			DataInterfaceInputItem item = dataInterfaceInputItems.GetItem(inputItem.ID);
			if (item != null)
				TriggerConnectedInputs(item, serverDate);
		}
		/// <summary>
		/// Cached namespace table of the server, loaded lazily from the session by ExtractNodeId
		/// and reloaded when a namespace is not found.
		/// </summary>
		private NamespaceTable nameSpaces;
		private Session session;

		public override Guid ServerTypeGuid
		{
			get
			{
				// A fixed identifier for this server type; a new Guid is built on each get but
				// always has the same value.
				return new Guid("03ccd3fa-bc36-4821-94ca-52437dd59af4");
			}
		}

		public override string Write(string newState, IRSProxyItem tag)
		{
			try
			{
				// Reading first makes an unreadable node throw before anything is written, so the
				// call ends in the outer catch and returns the error text.
				Read(tag);
				// The node's DataType attribute decides the type the incoming string is cast to.
				BuiltInType readDataType = ReadType(tag);
				var nodeId = ExtractNodeId(tag);

				object writeValue = newState;

				//Getting the type right castingwise.
				try
				{
					writeValue = UnifiedAutomation.UaBase.TypeUtils.Cast(writeValue, readDataType);
				}
				catch (FormatException)
				{
					// On a format failure, one rewrite of the text is tried, such as swapping the
					// decimal separator or the boolean form, and then the cast is tried again. If
					// that second cast fails too, its exception reaches the outer catch.
					writeValue = ReSerializeData(writeValue, readDataType);
					writeValue = UnifiedAutomation.UaBase.TypeUtils.Cast(writeValue, readDataType);
				}

				DataValue dataValueToWrite = new DataValue()
				{
					Value = writeValue
				};

				// Create the write value item containing the data value to be written.
				List<WriteValue> valuesToWrite = new List<WriteValue>
				{
					// Specify the node ID and the attribute ID of the value. The index range is null.
					new WriteValue()
					{
						NodeId = (NodeId)nodeId,
						AttributeId = Attributes.Value,
						Value = dataValueToWrite
					}
				};

				//Writing the data.

				IList<StatusCode> result = session.Write(valuesToWrite);

				// One value is written, so only the first status code is checked.
				if (StatusCode.IsGood(result[0]))
				{
					// For entities of this type ID, a successful write also stamps
					// LastSetTimestamp on the tag.
					if (tag.EntityTypeID == new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7"))
					{
						((dynamic)tag).LastSetTimestamp = RSDateTime.Now;
						return newState.ToString();
					}
					else
					{
						return newState.ToString();
					}
					
				}
				else
				{
					// A bad status becomes an exception, so it is logged and its message returned
					// by the catch below.
					throw new Exception(result[0].ToString());
				}
			}
			catch (Exception e)
			{
				_environment.Log.UnhandledException("Exception on writing value in OPC-UA on " + tag.Caption, e, LogSection);
				// Callers get the error message in place of the written value, and the exception
				// is not rethrown.
				return e.Message;
			}
		}

		/// <summary>
		/// Rewrites the text of a value once, for a second cast attempt. For Double, a comma
		/// becomes a dot ("3,5" to "3.5"), or, if there is no comma, a dot becomes a comma. For
		/// Boolean, "True"/"False" become "1"/"0" and "1"/"0" become "True"/"False". Every other
		/// type, and any other text, is returned unchanged.
		/// </summary>
		private static object ReSerializeData(object writeValue, BuiltInType readDataType)
		{
			if (readDataType == BuiltInType.Double)
			{
				if (writeValue.ToString().Contains(","))
				{
					writeValue = writeValue.ToString().Replace(",", ".");
				}
				else
				{
					if (writeValue.ToString().Contains("."))
					{
						writeValue = writeValue.ToString().Replace(".", ",");
					}
				}
			}
			else
			{
				if (readDataType == BuiltInType.Boolean)
				{
					if (writeValue.ToString() == "True")
					{
						writeValue = "1";
					}
					else
					{
						if (writeValue.ToString() == "False")
						{
							writeValue = "0";
						}
						else
						{
							if (writeValue.ToString() == "1")
							{
								writeValue = "True";
							}
							else
							{
								if (writeValue.ToString() == "0")
								{
									writeValue = "False";
								}
							}
						}
					}
				}
			}

			return writeValue;
		}


		public override Module.IOInterface.Code.IIOUnit clone()
		{
			// The clone gets the same entity but no session; it has none until its own Connect
			// runs.
			OPCUA cln = new OPCUA();
			cln.Initialize(CurrentDataInterfaceEntity);
			return cln;
		}

		public override string UnitModel
		{
			get
			{
				return "OPCServer UA UAExpert";
			}
		}

		/// <summary>
		/// Pool of subscriptions created by this instance, searched by FindAndCreateSubscription
		/// and pruned when a subscription is suspended or disposed.
		/// </summary>
		private List<Subscription> activeSubscriptions = new List<Subscription>();
		private string sessionLock = "LOCK";
		private static string globalLockVariable = "LOCK";
		/// <summary>
		/// Process-wide flag, so the license and the application instance are set up once for all
		/// OPCUA objects.
		/// </summary>
		private static bool licenseAdded = false;

		public override bool VerifySubscription(DataInterfaceInputItem inputItem)
		{
			// Rebuilds the NodeId from the entity's current address, so a changed address is
			// noticed against the NodeID stored on the item.
			NodeId nodeId = ExtractNodeId(inputItem.InputEntity);
			int periodTime = inputItem.Refreshrate;

			if (((NodeId)inputItem.NodeID).NamespaceIndex != nodeId.NamespaceIndex || inputItem.NodeID.ToString() != nodeId.ToString() || inputItem.Refreshrate != periodTime)
			{
				inputItem.NodeID = nodeId;
				inputItem.Refreshrate = periodTime;
				LogMessage("Subscription is updated because of changes");
				this.RefreshSubscription(inputItem);
			}
			//If in error and subscription not receiving data, refersh subscription every two minutes. If already tried 5 min ago and succeeded then no need to refresh, the error is then another.
			else
			{
				// A retry needs three things: the item is in error, the session is connected, the
				// item was last checked over two minutes ago, and the connection status last
				// changed over five minutes ago.
				if (inputItem.InError && this.session.ConnectionStatus == ServerConnectionStatus.Connected)
				{
					if (inputItem.LastChecked < RSDateTime.Now.AddMinutes(-2))
					{
						if (this.lastStatusChange < RSDateTime.Now.AddMinutes(-5))
						{
							LogMessage("Subscription is refreshed because of stuck in error");
							this.RefreshSubscription(inputItem);
						}
					}
				}
			}

			// The result reflects the item's error state as it stood before any refresh started
			// here.
			return !inputItem.InError;
		}

		/// <summary>
		/// Takes one of three paths. With remove set, it only detaches the item. With no current
		/// subscription, it verifies the item and then attaches it. With an existing subscription,
		/// it detaches the item and then verifies and attaches it again. Errors are recorded on the
		/// item and not thrown.
		/// </summary>
		public override void RefreshSubscription(DataInterfaceInputItem inputItem, bool remove = false)
		{
			inputItem.UpdateStatusMessage("Refreshing subscription");
			try
			{

				// An item that fails verification is left unsubscribed, with the read error
				// recorded by VerifyInput.
				if (!remove && inputItem.CurrentSubscription == null)
				{
					//First read value to verify inputs is good
					if (VerifyInput(inputItem))
					{
						var subscriptionToUse = this.FindAndCreateSubscription(inputItem);
						AddToSubscription(inputItem, subscriptionToUse);
						return;
					}
					return;

				}

				if (!remove && inputItem.CurrentSubscription != null)
				{
					DeleteFromSubscription(inputItem);

					if (VerifyInput(inputItem))
					{
						var subscriptionToUse = this.FindAndCreateSubscription(inputItem);
						AddToSubscription(inputItem, subscriptionToUse);
					}

					return;
				}

				DeleteFromSubscription(inputItem);
			}
			catch (Exception e)
			{
				inputItem.ReadError("Error refreshing subscription", "RefreshSubscription", e);
			}


		}

		private bool VerifyInput(DataInterfaceInputItem inputItem)
		{
			try
			{
				//First reading value to see if it's working
				Read(inputItem.InputEntity);
				return true;
			}
			catch (Exception e)
			{
				inputItem.ReadError("Could not read value", "VerifyInput", e);
				return false;
			}
		}

		/// <summary>
		/// Detaches an item by deleting every monitored item whose UserData is that item.
		/// CurrentSubscription is cleared even when no monitored item matched. Items whose
		/// subscription is not a library Subscription are left untouched.
		/// </summary>
		private static void DeleteFromSubscription(DataInterfaceInputItem inputItem)
		{
			if (inputItem.CurrentSubscription == null)
			{
				return;
			}

			if (!(inputItem.CurrentSubscription is Subscription))
			{
				return;
			}

			List<MonitoredItem> activeItemsNeedingRemoving = ((Subscription)inputItem.CurrentSubscription).MonitoredItems.Where(x => x.UserData == inputItem).ToList();

			if (activeItemsNeedingRemoving.Count > 0)
			{
				((Subscription)inputItem.CurrentSubscription).DeleteMonitoredItems(activeItemsNeedingRemoving);
			}

			inputItem.CurrentSubscription = null;
		}

		/// <summary>
		/// Finds a subscription with the correct refreshtime.... Also create a new group if neede
		/// </summary>
		private Subscription FindAndCreateSubscription(DataInterfaceInputItem inputItem)
		{
			// Reuses the first pooled subscription whose current publishing interval equals the
			// item's refresh rate and that has room below MaxMonitoredItemsPerSubscription. If
			// none fits, a new subscription is made with that interval, wired to both handlers,
			// created on the server and added to the pool.
			Subscription subscriptionToUse = null;
			foreach (var activeSubscription in this.activeSubscriptions)
			{
				if (activeSubscription.CurrentPublishingInterval == inputItem.Refreshrate)
				{
					if (activeSubscription.MonitoredItems.Count() < MaxMonitoredItemsPerSubscription)
					{
						subscriptionToUse = activeSubscription;
						break;
					}
				}
			}

			if (subscriptionToUse == null)
			{
				subscriptionToUse = new Subscription(session);
				this.activeSubscriptions.Add(subscriptionToUse);
				subscriptionToUse.PublishingEnabled = true;
				subscriptionToUse.PublishingInterval = inputItem.Refreshrate;
				subscriptionToUse.DataChanged += SubscriptionToUse_DataChanged;
				subscriptionToUse.StatusChanged += SubscriptionToUse_StatusChanged;
				subscriptionToUse.Create();
			}

			return subscriptionToUse;
		}

		private void SubscriptionToUse_StatusChanged(Subscription subscription, SubscriptionStatusChangedEventArgs e)
		{
			// Removing suspended or disposed subscriptions keeps FindAndCreateSubscription from
			// handing new items to them.
			if (subscription.ConnectionStatus == SubscriptionConnectionStatus.Suspended || subscription.ConnectionStatus == SubscriptionConnectionStatus.Disposed)
				this.activeSubscriptions.Remove(subscription);
			// A bad error code is logged as an exception, and any other change is logged as a
			// message.
			if (e.Error.IsBad())
			{
				LogException("Subscription " + subscription.SubscriptionId + " changed status from " + e.OldStatus + " to " + e.CurrentStatus + " ", new Exception(e.Error.ToString()));
			}
			else
			{
				LogMessage("Subscription " + subscription.SubscriptionId + " changed status from " + e.OldStatus + " to " + e.CurrentStatus + " ");
			}

		}

		private static void AddToSubscription(DataInterfaceInputItem inputItem, Subscription subscriptionToUse)
		{
			var monitoredItems = new List<MonitoredItem>
				{
					new DataMonitoredItem((NodeId)inputItem.NodeID)
					{
						// UserData links the server-side item back to the input item for
						// DataChanged, DeleteFromSubscription and the error loop below.
						UserData = inputItem
					}
				};

			//Creating monitored items in server
			var monitoredItemResults = subscriptionToUse.CreateMonitoredItems(monitoredItems);

			// The subscription is recorded even if creation reports a bad status, so a later
			// refresh can detach it.
			inputItem.CurrentSubscription = subscriptionToUse;

			for (int r = 0; r < monitoredItemResults.Count; r++)
			{
				if (monitoredItems[r].UserData is DataInterfaceInputItem && StatusCode.IsBad(monitoredItemResults[r]))
				{
					inputItem.ReadError("Error from subscription", "AddToSubscription", new Exception(monitoredItemResults[r].Message));
				}
			}

		}

		private void SubscriptionToUse_DataChanged(Subscription subscription, DataChangedEventArgs e)
		{
			try
			{
				foreach (var dataChange in e.DataChanges)
				{
					// Changes whose UserData is not an input item are skipped.
					var userData = (dataChange.MonitoredItem.UserData as DataInterfaceInputItem);

					if (userData != null)
					{
						if (StatusCode.IsGood(dataChange.Value.StatusCode))
						{
							// A good change updates the value text and both the source and server
							// timestamps, and a bad status records an error on the item.
							userData.ReadSuccess(dataChange.Value.WrappedValue.ToString());
							userData.SourceReadDate = dataChange.Value.SourceTimestamp;
							userData.ServerReadDate = dataChange.Value.ServerTimestamp;
						}
						else
						{
							userData.ReadError("The node failed", "SubscriptionToUse_DataChanged", new Exception(dataChange.Value.StatusCode.ToString()));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged here and do not leave the library's event callback.
				LogException("SubscriptionToUse_DataChanged " + subscription, ex);
			}


		}

		public void CreateAndUpdateTags()
		{
		}

		public bool OPCServerStatus()
		{
			// Returns the same answer as the Connected property.
			return Connected;
		}

		public override void Connect()
		{
			if (this.session != null)
			{
				// A session that is neither connected nor connecting is discarded only after five
				// minutes without a status change, which gives the library time to reconnect on
				// its own first.
				if (this.session.ConnectionStatus != ServerConnectionStatus.Connected && this.session.ConnectionStatus != ServerConnectionStatus.Connecting)
				{
					if ((RSDateTime.Now - this.lastStatusChange).TotalMinutes > 5)
					{
						this.DisposeSession();	
					}
					
				}
			}

			if (this.session == null)
			{
				// Double-checked locking: the flag is tested again inside the lock, so only the
				// first thread to arrive loads the license and starts the application instance.
				if (!licenseAdded)
				{
					//First putting a lock so this variable is only used by one connection
					lock (globalLockVariable)
					{
						if(!licenseAdded)
						{
							// Load the OCS license for the process scope.
							ApplicationLicenseManager.AddProcessLicenses(System.Reflection.Assembly.GetExecutingAssembly(), "license.lic");

							// The .NET client is initialized in process scope. This must be done once before using the
							// .NET client library. Only one ClientContext can exist per process.
							ApplicationInstanceBase.Default.AutoCreateCertificate = true;
							ApplicationInstanceBase.Default.SecurityProvider = new UnifiedAutomation.UaBase.BouncyCastleSecurityProvider();
							ApplicationInstanceBase.Default.UntrustedCertificate += Default_UntrustedCertificate;
							ApplicationInstanceBase.Default.ApplicationName = "RSProduction";
							ApplicationInstanceBase.Default.ApplicationUri = "urn:localhost:AlriTro:UAClient";

							// b. start the application instance
							ApplicationInstanceBase.Default.Start();

							licenseAdded = true;
						}
						
					}
				}

				//Locking the whole session in case another instance defines the sesssion.
				lock (sessionLock)
				{
					// Checked again inside the lock, so two callers that both saw no session do
					// not create two.
					if (this.session == null)
					{
						//Determine if we need to use a secure connection
						try
						{

							// Create a session that does not require a certificate. You can connect using the
							// desktop version of OPC UA Expert as long as "Trust all certificates" is checked.
							session = new Session(ApplicationInstanceBase.Default);
							session.ConnectionStatusUpdate += Session_ServerConnectionStatusUpdate;
							session.UseDnsNameAndPortFromDiscoveryUrl = true;
							// User credentials are sent only encrypted, by a secure connection or the server's user token policy.
							session.AllowInsecureCredentials = false;

							// Security stays None unless the entity has the
							// UseSecureConnectionOpcUA property and it is set; then the best
							// available security is chosen.
							SecuritySelection securitySelection = SecuritySelection.None;

							if (TypeHelper.PropertyExist(CurrentDataInterfaceEntity, "UseSecureConnectionOpcUA"))
							{
								if (CurrentDataInterfaceEntity.UseSecureConnectionOpcUA)
								{
									_environment.Log.Information("Setting secure connection for OPC-UA connection", LogSection);

									securitySelection = SecuritySelection.BestAvailable;

									// This checks PropertyExists, while the other checks use
									// PropertyExist.
									if(TypeHelper.PropertyExists(CurrentDataInterfaceEntity, "DisableEndpointValidation"))
									{
										// These two settings are copied from the entity only when
										// secure connection is on and the property exists.
										session.DisableEndpointValidation = CurrentDataInterfaceEntity.DisableEndpointValidation;
										session.UseDnsNameAndPortFromDiscoveryUrl = CurrentDataInterfaceEntity.UseDnsNameAndPortFromDiscoveryUrl;
									}
								}
							}

							//Determmine if we need user credentials
							if (TypeHelper.PropertyExist(CurrentDataInterfaceEntity, "UseUserCredentials") && CurrentDataInterfaceEntity.UseUserCredentials)
							{
								_environment.Log.Information("Setting user credentials for OPC-UA connection", LogSection);

								if (session.UserIdentity == null)
								{
									session.UserIdentity = new UserIdentity();
								}
								session.UserIdentity.IdentityType = UserIdentityType.UserName;
								session.UserIdentity.UserName = CurrentDataInterfaceEntity.Username;
								session.UserIdentity.Password = CurrentDataInterfaceEntity.Password;

							}

							// Connect to the server using the selected security.
							session.Connect(CurrentDataInterfaceEntity.ServerAdress, securitySelection);
							// The status text is the connection status followed by the current
							// time, the same form the status event writes.
							CurrentDataInterfaceEntity.CurrentStatus = session.ConnectionStatus + " " + RSDateTime.Now.ToString();
							return;

						}
						catch (Exception ex)
						{
							try
							{
								// Every input is told the connection was lost before the session
								// is thrown away, and a failure here is logged so the connect
								// error is still rethrown.
								foreach (var inputEntity in dataInterfaceInputItems.GetList())
								{
									inputEntity.UpdateStatusMessage("Connection to opc-server lost");
								}
							}
							catch (Exception exxx)
							{
								LogException("Error while setting no connection on inputs", exxx);
							}

							// Disposing sets the session to null, so the next Connect builds a
							// fresh one.
							DisposeSession();
							throw ex;
						}
					}

				}
				

			}
		}

		private void Default_UntrustedCertificate(object sender, UntrustedCertificateEventArgs e)
		{
			// Every certificate reported as untrusted is accepted and persisted.
			e.Accept = true;
			e.Persist = true;
		}

		private void DisposeSession()
		{
			// GetAndClearList empties the input item list; each removed item loses its
			// subscription and gets an error, and a failure on one item does not stop the rest.
			foreach (var item in dataInterfaceInputItems.GetAndClearList())
			{
				try
				{
					item.CurrentSubscription = null;
					item.ReadError("OPCClient disposed", "DisposeSession", new Exception());
				}
				catch (Exception e)
				{
					LogException("Exception while removing inputs", e);
				}
			}
			try
			{
				// The subscription pool is cleared only if Dispose does not throw. The session
				// field is set to null in either case.
				session.Dispose();
				this.activeSubscriptions.Clear();
			}
			catch (Exception e)
			{
				LogException("Exception while disposing session", e);
			}

			session = null;
		}

		public override void Disconnect()
		{
			session.Disconnect();
		}

		private DateTime lastStatusChange = RSDateTime.Now;

		private void Session_ServerConnectionStatusUpdate(Session sender, ServerConnectionStatusUpdateEventArgs e)
		{
			// Events from a session that has already been replaced are ignored, so an old session
			// cannot overwrite the current status.
			if (this.session != sender)
			{
				return;
			}

			LogMessage("OPC Connection status changed to " + e.Status.ToString());
			// This timestamp drives the five-minute waits in Connect and VerifySubscription.
			this.lastStatusChange = RSDateTime.Now;
			CurrentDataInterfaceEntity.CurrentStatus = e.Status + " " + RSDateTime.Now.ToString();
			_environment.Model.Save(CurrentDataInterfaceEntity);
		}

		/// <summary>
		/// Reads all items in one server call; results come back in the same order as the items, so
		/// result i belongs to oPCInputs[i].
		/// </summary>
		public override void Read(List<DataInterfaceInputItem> oPCInputs, bool throwError = false)
		{
			ReadValueIdCollection ValuesToRead = new ReadValueIdCollection();

			foreach (DataInterfaceInputItem oPCInput in oPCInputs)
			{
				ValuesToRead.Add(new ReadValueId()
				{
					NodeId = (NodeId)oPCInput.NodeID,
					AttributeId = Attributes.Value,
					UserData = oPCInput
				});
			}

			var readResult = session.Read(ValuesToRead);
			var failure = false;

			for (int i = 0; i < readResult.Count; i++)
			{
				if (StatusCode.IsGood(readResult[i].StatusCode))
				{
					// A null value is stored as an empty string.
					oPCInputs[i].ReadSuccess(readResult[i].Value?.ToString() ?? "");
					oPCInputs[i].SourceReadDate = readResult[i].SourceTimestamp;
					oPCInputs[i].ServerReadDate = readResult[i].ServerTimestamp;
				}
				else
				{
					oPCInputs[i].ReadError("Error reading value", "Read(List<OPCUAInputItem> oPCInputs)", new Exception(readResult[i].StatusCode.ToString()));
					failure = true;
				}
			}

			// Every item's success or error is recorded before the throw, so a throw does not skip
			// the remaining updates.
			if (throwError & failure)
			{
				throw new Exception("Could not get succesful read on all inputs!");
			}
		}

		public override object Read(dynamic oPCInput)
		{

			//Returning result
			dynamic data;
			dynamic nodeId = ExtractNodeId(oPCInput);

			ReadValueIdCollection ValuesToRead = new ReadValueIdCollection
			{
				new ReadValueId()
				{
					NodeId = nodeId,
					AttributeId = Attributes.Value
				}
			};

			var readResult = session.Read(ValuesToRead);
			if (StatusCode.IsGood(readResult[0].StatusCode))
			{
				// The raw wrapped value is returned, not its text.
				data = readResult[0].WrappedValue;

				// Entities with this type ID get no Quality update; all others are marked Good
				// after a good read.
				if (oPCInput.EntityTypeID != new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7"))
				{
					oPCInput.Quality = "Good";
				}
			}
			else
			{
				throw new Exception(readResult[0].StatusCode.ToString());
			}

			return data;
		}

		public UnifiedAutomation.UaBase.BuiltInType ReadType(dynamic oPCInput)
		{

			//Returning result
			UnifiedAutomation.UaBase.BuiltInType data;
			dynamic nodeId = ExtractNodeId(oPCInput);

			ReadValueIdCollection ValuesToRead = new ReadValueIdCollection
			{
				new ReadValueId()
				{
					NodeId = nodeId,
					AttributeId = Attributes.DataType
				}
			};

			var readResult = session.Read(ValuesToRead);
			if (StatusCode.IsGood(readResult[0].StatusCode))
			{
				// The DataType attribute holds a NodeId, which is mapped to the library's built-in
				// type enumeration.
				data = TypeUtils.GetBuiltInType((NodeId)readResult[0].Value);
			}
			else
			{
				throw new Exception(readResult[0].StatusCode.ToString());
			}

			return data;
		}

		/// <summary>
		/// Parses an address of the form "ns=&lt;namespace&gt;;...;&lt;type&gt;=&lt;value&gt;". The
		/// first part gives the namespace name, which is looked up in the server's namespace table
		/// to get its index. The last part gives the identifier: type "s" makes a string
		/// identifier, and any other type is parsed as an unsigned number. For example,
		/// "ns=Plant;i=42" with Plant at index 2 gives NodeId(42, 2).
		/// </summary>
		public override object ExtractNodeId(dynamic inputEntity)
		{

			string[] fullAdress = ((string)inputEntity.Adress).Split(';');

			string nameSpace = fullAdress[0].Split('=')[1];

			if (this.nameSpaces == null)
			{
				nameSpaces = session.NamespaceUris;
				LogMessage("Initiating namespace array. " + string.Join(",", nameSpace));
			}

			if (nameSpaces.Contains(nameSpace))
			{
				// The position in the server's namespace table is the namespace index used in the
				// NodeId.
				ushort nameSpaceNumber = Convert.ToUInt16(nameSpaces.IndexOf(nameSpace));

				string valueType = fullAdress[fullAdress.Length - 1].Split('=')[0];
				string value = fullAdress[fullAdress.Length - 1].Split('=')[1];

				NodeId nodeId;
				if (valueType == "s")
				{
					nodeId = new NodeId(value, nameSpaceNumber);
				}
				else
				{
					nodeId = new NodeId(Convert.ToUInt32(value), nameSpaceNumber);
				}

				return nodeId;
			}
			else
			{
				// With the counter at 0, 100, 200 and so on, the table is reloaded from the
				// session, in case the server has added namespaces. The exception is thrown in
				// every case.
				if(this.nameSpaceErrorCounter % 100 == 0)
				{
					nameSpaces = session.NamespaceUris;
					LogMessage("Reinitiating namespace array. " + string.Join(",", nameSpace));
				}

				nameSpaceErrorCounter++;
				throw new Exception("NameSpace " + nameSpace + " not present in server! " + string.Join(",", nameSpace));
			}
		}

		public override bool Connected
		{
			get
			{
				// With no session, this reports not connected rather than failing.
				if (this.session == null)
				{
					return false;
				}

				return session.ConnectionStatus == ServerConnectionStatus.Connected;
			}
		}
	}
}
