using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Data;

namespace Library.Data.Interfaces
{
    //Communication interface implemented by all ServerClient components
    public interface ISyncClient
    {
        //For enabling preloaded usermanager
        IUserManager UserManager { get; set; }
    }
}
