/*
 * Looks up display captions and client objects from the server client's data model. GetClient
 * tries a local client cache first, falls back to the data model's login records, and caches what
 * it finds.
 */
#region Usings
#endregion

#region Usings
using Library.Data.Interfaces;
using Library.DataRepositoryShared.Syncronization;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
#endregion

namespace Library.Data
{
   public partial class Datarepository : IDataRepository
   {
		/// <summary>
		///   Get Caption For Given Types and Id
		/// </summary>
		/// <param name="entityTypeId"> Type Id </param>
		/// <param name="instanceId"> Instance Id </param>
		/// <returns> </returns>
		private string ResolveCaption(Guid entityTypeId, Guid instanceId)
      {
         try
         {
				// A missing instance falls back to the id text; a missing type or any other
				// failure throws into the catch, so callers get a caption or the id string.
				return ((IServerClient)_systemManager.ServerClient).GetDataModel().GetItem(entityTypeId).Model.GetItem(instanceId)?.Caption ?? instanceId.ToString();
			}
         catch (Exception e)
         {
            return instanceId.ToString();
         }
      }
		private bool IsServerChange(ChangeBase change) {
			return change.SourceClientID == RSEntityTypes.RSServerSyncClient;
		}
		private dynamic GetClient(Guid clientId) {
			dynamic client = _clientList.GetItem(clientId);
			if (client != null)
				return client;

			dynamic clientsData = ((IServerClient)_systemManager.ServerClient).GetDataModel();
			Guid clientTypeId = new Guid("b40e4d6d-038a-4f42-a5af-3b3b917d4885");
			// Among records with this SyncClientID and a set LoginFinished, the latest login wins.
			dynamic loggedInClient = ((IEnumerable<dynamic>)clientsData.GetItems(clientTypeId)).Cast<dynamic>().
				Where(x => x.SyncClientID == clientId 
				&& x.LoginFinished != null).OrderByDescending(x => x.LoginFinished).FirstOrDefault();

			var newClient = loggedInClient != null ? loggedInClient.Client : null;
			if (newClient != null) {
				// Only found clients are cached, so an unresolved id repeats the data-model search
				// on every call.
				_clientList.AddItem(clientId, newClient);
			}

			return newClient;
		}
	}
}
