/*
 * Part of the OPC server unit that holds the dynamic IO interface instance, picks an unconnected
 * input from it, builds a display name, reports fixed flags and caches whether one model item
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : Module.IOInterface.Code.IIOUnit
    {
        private object GetBlackBoxInput(long inputNumber)
        {
            var inputs = (RSReferenceCollectionBase)_iointerfaceInstance.Inputs;
            // Exact match first: an unconnected input whose IdNumber equals inputNumber.
            dynamic blackbox = ((IEnumerable<dynamic>)inputs).FirstOrDefault(x => x.ConnectedOPCInput == null && x.IdNumber == inputNumber);
            if (blackbox == null)
            {
                // Fallback takes the unconnected input with the lowest IdNumber; e.g. free inputs
                // 3 and 5 with request 4 yield 3, and the result is null if every input is
                // connected.
                var freeInputs = (RSReferenceCollectionBase)_iointerfaceInstance.Inputs;
                blackbox = ((IEnumerable<dynamic>)freeInputs.OrderBy(x => ((dynamic)x).IdNumber)).FirstOrDefault(x => x.ConnectedOPCInput == null);
            }
            return blackbox;
        }
        public dynamic IOInterfaceInstance
        {
            set
            {
                _iointerfaceInstance = value;
            }
            get
            {
                return _iointerfaceInstance;
            }
        }
        public string GetName()
        {
            // Uses the default label when the instance or its Name is null.
            return string.Format("{0} - {1} / {2}",(IOInterfaceInstance?.Name??"New IO Interface"),RSDateTime.Now.GetShortDateTimeString(),getIOInterfaceID());
        }
        public virtual bool OnlyDirectStatus
        {
            get { return false; }
        }
        public bool AllowDispose
        {
            get { return false; }
        }
        public bool HasEventCounterFilter
        {
            get
            {
                // The separate flag keeps a false result cached too, so the model is queried only
                // once.
                if(_hasEventCounterFilterIsSet) return _hasEventCounterFilter;
                var filter=_environment.Model.GetItem(System.Guid.Parse("0f3eebdd-993c-4fdd-88ae-799aae43f305"));
                _hasEventCounterFilter = filter != null;
                _hasEventCounterFilterIsSet = true;
                return _hasEventCounterFilter;
            }
        }
    }
}
