/*
 * Abstract tree node for menus: a Title plus an observable list of child nodes, which lets menus
 * nest to any depth.
 */
using System.Collections.ObjectModel;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
   public abstract class MenuItem
   {
       public string Title { get; set; }

       /// <summary>
       /// Starts as an empty collection, so Children is non-null unless the setter assigns null.
       /// </summary>
       private ObservableCollection<MenuItem> _children = new ObservableCollection<MenuItem>();
       public ObservableCollection<MenuItem> Children
       {
           get { return _children; }
           set { _children = value; }
       }
   }
}
