/*
 * Gives an item's stop items, fetched through GetRSStopItemCollectionInInterval for the interval
 * starting ten days before now, using the item's Model.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
  public class RSStopItemsPropertyAction : IPropertyAction
  {
    public object Invoke( IRSProxyItem item )
    {
      return RSStopItemCollection.GetRSStopItemCollectionInInterval( item, RSDateTime.Now.AddDays( -10 ), null, 0, false, false, false, false, item.Model );
    }
  }
}
