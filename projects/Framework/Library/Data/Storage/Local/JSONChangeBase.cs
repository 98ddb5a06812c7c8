/*
 * Wraps a change so that its entity travels as text. The constructor copies a change's properties
 * and replaces NewEntity with its ToXml(1) string. ConvertToChangeBase then rebuilds a ChangeBase
 * whose RSEntity is parsed from that string.
 */
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared.Data;

namespace Library.Data.Storage.Local
{
    public class JSONChangeBase:ChangeBase
    {

        public JSONChangeBase(ChangeBase changeBase)
        {
            changeBase.CopyProperties(this);
            if (changeBase.NewEntity != null)
            {
                NewEntityString = changeBase.NewEntity.ToXml(1);
                // Cleared so that, after copying, the entity is carried only by NewEntityString.
                NewEntity = null;
            }
        }

        public string NewEntityString { get; set; }

        public ChangeBase ConvertToChangeBase()
        {
            var result = new ChangeBase();
            this.CopyProperties(result);
            if (!string.IsNullOrEmpty(NewEntityString))
            {
                result.NewEntity = new RSEntity(NewEntityString,1);
            }

            return result;
        }
    }
}
