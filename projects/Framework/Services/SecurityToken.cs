namespace ALNEVIO.RSProduction.Framework.Services
{
    using System;

    /// <summary>
    /// A security token for holding info about the user.
    /// </summary>
    public sealed class SecurityToken
    {
        /// <summary>
        /// The default constructor leaves read, write and execute all false.
        /// </summary>
        public SecurityToken() {    
        }

        /// <summary>
        /// The setAll value is given to all three rights at once.
        /// </summary>
        public SecurityToken(Boolean setAll) {
            this.CanWrite = setAll;
            this.CanRead = setAll;
            this.CanExecute = setAll;
        }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public bool CanExecute { get; set; }

    }

}
