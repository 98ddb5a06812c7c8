/*
 * A role identified by GUID and shown by Name.
 */
using System;

namespace Library.Data
{
    public class UserRole
    {
        public string Name { get; set; }

        public Guid GUID { get; set; }
    }
}
