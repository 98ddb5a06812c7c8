using System;
using System.Collections.Generic;

using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data.Definition;

namespace Library.Data.Classes.Data
{
    //Class used to hold the result of the initial load command
    public class InitialLoadItem
    {
        //True if more items needs to be provided
        public bool moreItemsToGet { get; set; }

        //number of pages to be skipped
        public int skipNumber { get; set; }

        //Datalist
        public List<RSEntity> items { get; set; }

        //Number of iterations want to load all
        public int totalNumberOfLoadNeeded { get; set; }

        //Number of total items in the datasource
        public long totalNumberOfItems { get; set; }

        //The last changenumber in the repository
        public long lastChangenumber { get; set; }

        //The ServerModelGuid to be able to detect if the serverdatamodel is changed
        public Guid ServerModelGuid { get; set; }
    }
}
