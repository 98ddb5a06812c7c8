using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Data;
using Library.Data.Classes.Data;
using Library.Data.Classes.System;
using DataRepositoryShared.Syncronization;

namespace Library.Data.Interfaces
{
    //Communication interface implemented by all ServerClient components
    public interface IServerClient
    {
        //Inialize
        void Initialize(IDataStore store);

        //Return the datamodel
        dynamic GetDataModel();
    }
}
