using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Collections.Generic;
using Library.Data.Classes.System;

namespace Library.Data
{
    //This interface contains all mandatory methods for a component
    public interface IComponent
    {
        //The Guid for this component
        Guid ComponentId { get; }

        //Caption for this component
        string ComponentCaption { get; }

        //Description for this component
        string ComponentDescription { get; }

        //Get Default ComponentSettings
        List<ComponentSetting> GetDefaultComponentSettings();

        //Initializes the component with guid and current settings
        void InitializeComponent(ISystemManager system,List<ComponentSetting> settings,  long installationID);

        //Returns a copy of this component
        IComponent Clone();
    }
}
