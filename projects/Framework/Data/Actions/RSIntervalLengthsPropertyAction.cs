/*
 * Gives an item's interval length in seconds, taken as the difference of its IntervalEnd and
 * IntervalStart.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
  public class RSIntervalLengthsPropertyAction : IPropertyAction
  {
    public object Invoke( IRSProxyItem item )
    {
      // Dynamic binding finds IntervalStart and IntervalEnd at runtime, so an item without them
      // throws instead of failing to compile.
      dynamic dynamicItem = item;
      return ( dynamicItem.IntervalEnd - dynamicItem.IntervalStart ).TotalSeconds;
    }
  }
}
