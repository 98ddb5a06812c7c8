using System;
using System.Runtime.Serialization;
using System.Linq;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// DataMember only affects data-contract serialization when the class opts in; Serializable
    /// covers binary serialization of all fields.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Information about the local database 
    /// </summary>
    public class LocalDbMetaData
    {
        /// <summary>
        /// When the database in the Model was created (utc)
        /// </summary>
        [DataMember]
        public DateTime CreateDate { get; set; }

		/// <summary>
		/// Sometimes if big changes are made in synced database, this flag should be set to compensate old changes that might come. 
		/// When this flag is set all modification changes should be transformed. This is done by setting this flag true and
		/// saving all definitons
		/// 
		/// This should only be done when cleaning the database, thus change to counter clock synced state (from clean base + x changes)
		/// </summary>
		[DataMember]
		public bool CompensateTime { get; set; }
	}
}
