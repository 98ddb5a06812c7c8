using System;

namespace Library.DataRepositoryShared
{
    /// <summary>
    /// Results of a user check that are not a user id: the user managers and the sync hub return
    /// them in place of the user's GUID when a login is refused.
    /// </summary>
    public static class ErrorCodes
    {
        public static readonly Guid LOGIN_UNAUTHORIZED = new Guid("00000000-0000-0000-0000-000000000401");
        public static readonly Guid LOGIN_TOO_MANY_REQUESTS = new Guid("00000000-0000-0000-0000-000000000429");
        public static readonly Guid LOGIN_SERVER_BUSY = new Guid("00000000-0000-0000-0000-000000000503");
    }
}
