using System;

namespace Module.IOInterface.Code {
    /// <summary>
    /// For custom types of IOInterfaceInputTriggers
    /// </summary>
    public static class IOInterfaceSignalInputTypes {
        /// <summary>
        /// These are mutable static fields, not constants, so any code can change the values that
        /// InputType is compared against.
        /// </summary>
        public static int DigitalInput = 0;
        public static int AnalogInput = 1;
        /// <summary>
        /// Value 2 marks an error signal; Data then carries the error payload instead of an input
        /// reading.
        /// </summary>
        public static int Exception = 2;
    }

    /// <summary>
    /// Data struct for IOInterfaceInputTrigger event
    /// </summary>
    public class IOInterfaceInputTriggerEventArgs : EventArgs {
        private int inputNumberField;

        private int inputTypeField;

        /// <summary>
        /// Data is untyped; readers must cast it according to InputType.
        /// </summary>
        private object dataField;

        private long iOInterfaceIDField;

        private DateTime timeStampField;

        /// <summary>
        /// The number of the input port
        /// </summary>
        public int InputNumber {
            get {
                return this.inputNumberField;
            }
            set {
                this.inputNumberField = value;
            }
        }

        /// <summary>
        /// The type of the input 0 = Digital,
        /// 1 = Analog,
        /// 2 = Error
        /// </summary>
        public int InputType {
            get {
                return this.inputTypeField;
            }
            set {
                this.inputTypeField = value;
            }
        }

        /// <summary>
        /// Data of the input encapsulated
        /// </summary>
        public object Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }

        /// <summary>
        /// The ID of the INterface provided in the current session
        /// </summary>
        public long IOInterfaceID {
            get {
                return this.iOInterfaceIDField;
            }
            set {
                this.iOInterfaceIDField = value;
            }
        }

        /// <summary>
        /// The time at which this event occurred in UTC
        /// </summary>
        public DateTime timeStamp {
            // The value is stored as given and not converted, so callers must set it in UTC for
            // the documented meaning to hold.
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }

        /// <summary>
        /// The time at which the last event occurred in UTC
        /// </summary>
        public DateTime LastTimeStamp { get; set; }

        /// <summary>
        /// NumberOfEvents and LastTimeStamp are set by the raiser; this class does not keep them in
        /// step with timeStamp.
        /// </summary>
        public long NumberOfEvents { get; set; }

    }

    /// <summary>
    /// Data struct for IOInterfaceInputStatus event 
    /// </summary>
    public class IOInterfaceInputStatusEventArgs : EventArgs {

        /// <summary>
        /// Stays null until set, so readers must check InputStatus for null before indexing.
        /// </summary>
        private bool[] inputs = null;

        private long iOInterfaceIDField;

        private DateTime timeStampField;

        /// <summary>
        /// An array of the digital statuses of inputs
        /// </summary>
        public bool[] InputStatus {
            get {
                return this.inputs;
            }
            set {
                this.inputs = value;
            }
        }

        /// <summary>
        /// The ID of the INterface provided in the current session
        /// </summary>
        public long IOInterfaceID {
            get {
                return this.iOInterfaceIDField;
            }
            set {
                this.iOInterfaceIDField = value;
            }
        }

        /// <summary>
        /// The time at which this event occurred in UTC
        /// </summary>
        public DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
    }

    /// <summary>
    /// Arguments trigger for get all inputs event
    /// </summary>
    public class IOInterfaceInputStatusTriggerArgs : EventArgs {

    }
}
