/*
 * Wraps the dynamically typed IO interface instance behind this unit and derives values from it.
 * It picks an unconnected input for a requested number, builds a display name, and reports
 * capability flags. The event counter filter flag is looked up once in the environment model and
 * then cached in two fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;


namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {

        /// <summary>
        /// Returns a corresponding IOModelItem from IOInterfaceInstance
        /// </summary>
        private object GetBlackBoxInput(long inputNumber)
        {
            // First choice is an unconnected input whose IdNumber equals the requested number.
            var input = ((IEnumerable<dynamic>)(RSReferenceCollectionBase)(IOInterfaceInstance.Inputs)).FirstOrDefault(x => x.ConnectedInput == null && x.IdNumber == inputNumber);
            if (input != null)
                return input;

            // Fallback is the unconnected input with the lowest IdNumber. For inputs 3
            // (connected), 5 and 7 with request 3, this returns 5. It returns null if every input
            // is connected.
            return ((IEnumerable<dynamic>)((RSReferenceCollectionBase)(IOInterfaceInstance.Inputs)).OrderBy(x => ((dynamic)x).IdNumber)).FirstOrDefault(x => x.ConnectedInput == null);
        }

        public dynamic IOInterfaceInstance
        {
            get { return _iointerfaceInstance; }
            set { _iointerfaceInstance = value;}
        }

        public string GetName()
        {
            // A missing instance or name falls back to "New IO Interface".
            return string.Format("{0} - {1} / {2}",
                                 IOInterfaceInstance?.Name ?? "New IO Interface",
                                  RSDateTime.Now.GetShortDateTimeString(),getIOInterfaceID());
        }
         
        public virtual bool OnlyDirectStatus { get { return false; } }

        public bool AllowDispose { get { return false; } }

        public bool HasEventCounterFilter
        {
            get
            {
                // The separate IsSet flag makes a cached false result skip the lookup too.
                if(_hasEventCounterFilterIsSet)
                    return _hasEventCounterFilter;
                
                // The filter counts as present only if the model holds the item with this fixed
                // Guid.
                _hasEventCounterFilter = _environment.Model.GetItem(new Guid("0f3eebdd-993c-4fdd-88ae-799aae43f305")) != null;
                _hasEventCounterFilterIsSet = true;
                return _hasEventCounterFilter;
            }
        }
    }
}
