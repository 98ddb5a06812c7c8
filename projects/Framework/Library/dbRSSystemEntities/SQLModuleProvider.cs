/*
 * Declares a public class with no members, so its instances hold no state of their own.
 */
using System.Data.SqlClient;

namespace Library.dbRSSystemEntities
{
    public class SQLModuleProvider
    {
        
    }
    
}
