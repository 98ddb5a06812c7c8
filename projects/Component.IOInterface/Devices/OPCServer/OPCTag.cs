/*
 * Plain data types describe OPC tags and a tree of folders, where each folder holds its own tags
 * and nested subfolders.
 */
using System.Collections.Generic;

namespace Component.IOInterface.Devices.OPCServer
{
    public class OPCTag
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public string Adress { get; set; }
    }

    public class OPCTagFolder
    {
        public string Name { get; set; }

        /// <summary>
        /// Both lists start null until a caller assigns them.
        /// </summary>
        public List<OPCTag> Tags { get; set; }
        public List<OPCTagFolder> Folders { get; set; }


        public override string ToString()
        {
            return Name;
        }
    }
}
