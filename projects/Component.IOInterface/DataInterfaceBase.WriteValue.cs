/*
 * Adds IO-unit members to the shared partial class, most of them fixed values or pass-throughs
 * over the interface instance held in iointerfaceInstance. WriteValue does the main work: it
 * writes a value through Write, then reads it back through Read to confirm it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Component.IOInterface
{
	public abstract partial class DataInterfaceBase : Module.IOInterface.Code.IIOUnit
	{
		/// <summary>
		/// Prefers the unconnected input whose IdNumber equals inputNumber. If there is none, it
		/// takes the unconnected input with the lowest IdNumber, so with inputs 3 and 7 free,
		/// asking for 5 yields 3. Returns null when every input is connected.
		/// </summary>
		private object GetBlackBoxInput(long inputNumber)
		{
			var blackBoxInput = ((RSReferenceCollectionBase)((dynamic)iointerfaceInstance).Inputs)
				.FirstOrDefault<dynamic>(x => x.ConnectedInput == null && x.IdNumber == inputNumber);
			
			if (blackBoxInput == null)
			{
				blackBoxInput = ((RSReferenceCollectionBase)((dynamic)iointerfaceInstance).Inputs).OrderBy(x => ((dynamic)x).IdNumber)
					.FirstOrDefault<dynamic>(x => x.ConnectedInput == null);
			}

			return blackBoxInput;
		}

		public bool DefinedInputtypes => false;
		public virtual bool OnlyDirectStatus => false;

		public string GetName()
		{
			// Falls back to a fixed caption while no instance is set or the instance has no name.
			return string.Format("{0} - {1} / {2}", ((dynamic)IOInterfaceInstance)?.Name ?? "New IO Interface",
				ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now.GetShortDateTimeString(), getIOInterfaceID());
		}

		public Guid[] InputTypes => new Guid[0];

		public object IOInterfaceInstance
		{
			get { return iointerfaceInstance; }
			set { iointerfaceInstance = value; }
		}

		public bool AllowDispose => false;

		public bool HasEventCounterFilter
		{
			get
			{
				// The separate set flag also caches a false result, so the model lookup runs only
				// once.
				if (hasEventCounterFilterIsSet) return hasEventCounterFilter;

				hasEventCounterFilter = this._environment.Model.GetItem(new Guid("0f3eebdd-993c-4fdd-88ae-799aae43f305")) != null;
				hasEventCounterFilterIsSet = true;
				return hasEventCounterFilter;
			}
		}

		public bool IsDisposable => false;

		public string WriteValue(object newState, IRSProxyItem tag)
		{
			var retries = 0;
			var state = newState.ToString().Trim();

			// Values are compared as trimmed strings, so writing 5 and reading back "5 " counts as
			// success. Each mismatch is logged, and after ten mismatches it throws.
			while (retries < 10)
			{
				Write(state, tag);


				var currentState = Read(tag).ToString().Trim();

				if (state==currentState)
				{
					return currentState;
				}

				retries++;
				LogMessage("Could not set value " + state + " to " + tag.Caption + " value read = " + currentState + " retry number " + retries);
			}

			throw(new Exception("Could not set value " + state + " to " + tag.Caption + ". Retried " + 10 + " times"));
		}

		public Task UpdateInputInformation { get; set; }
		public Task DoReadInputs { get; set; }
		public Task UpdateInputStatus { get; set; }
	}
}
