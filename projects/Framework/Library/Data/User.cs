/*
 * User account with names, a password string, a GUID and a list of role GUIDs.
 */
using System;
using System.Collections.Generic;

namespace Library.Data
{
    public class User
    {
        /// <summary>
        /// Backed by a list that starts empty; the setter replaces it with whatever list is given,
        /// including null.
        /// </summary>
        public List<Guid> Roles
        {
            get
            {
                return roles;
            }
            set
            {
                roles = value;
            }
        }

        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string Password { get; set; }

        public Guid GUID { get; set; }

        //Private Memberfields:

        //Roles
        private List<Guid> roles = new List<Guid>();
            
    }
}
