/*
 * Menu node type with no members beyond MenuItem's Title and Children.
 */
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
   public class HeaderMenuItem : MenuItem
   {
     
   }
}
