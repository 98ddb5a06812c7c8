/*
 * Picks the path of the startup background image from the client type. Operator-tool and
 * big-screen clients get their own images. Office-tools clients, any other type and a lookup that
 * throws all get the default path.
 */
using System;
using Library.DataRepositoryShared;
using DataRepositoryShared;

namespace Module.ClientStartup.UI
{
    public static class UIHelper
    {
        public static String GetStartupBackground()
        {
            String backgroundUrl = "/RSPResource;component/Images/backgrounds/startup-office-tools-kopia.jpg";
            // An exception from the client-type lookup is swallowed, which leaves the default path
            // already assigned.
            try
            {
                if(RSClientInformation.GetClientType() == RSEntityTypes.RSOfficeToolsClient)
                {
                    backgroundUrl = "/RSPResource;component/Images/backgrounds/startup-office-tools-kopia.jpg";
                }
                else if(RSClientInformation.GetClientType() == RSEntityTypes.RSOperatorToolClient)
                {
                    backgroundUrl = "/RSPResource;component/Images/backgrounds/startup-operator-tools.jpg";
                }
                else if(RSClientInformation.GetClientType() == RSEntityTypes.RSBigScreenClient)
                {
                    backgroundUrl = "/RSPResource;component/Images/backgrounds/startup-info-screen.jpg";
                }
            }
            catch
            { }
            return backgroundUrl;
        }
    }
}
