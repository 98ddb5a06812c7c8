namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        /// <summary>
        /// Cycle signal without optimized handling: each signal whose value differs from the
        /// inverted flag becomes one cycle record of the action's producing unit.
        /// </summary>
        private void ExecuteCycleSignalAction(IOInterfaceInputTriggerEventArgs eventArgs, dynamic action, bool inverted)
        {
            bool triggerValue = false;
            if (action.ProducingUnit != null && eventArgs.Data != null && bool.TryParse(eventArgs.Data.ToString(), out triggerValue) && triggerValue != inverted)
                CreateNewProducingUnitCycle(eventArgs, action);
        }
    }
}
