/*
 * Connects tags to an OPC Data Access server through an EasyDAClient and handles reads, writes,
 * subscriptions and licence setup for that client. Each tag is handled as a dynamic object whose
 * Adress, or its OPCServerTag.TagID when present, names the server item. ReadValue picks a read
 * strategy from the server's UseReadItem flag and the tag's InputMode. In the subscription
 * strategy, AddSubscription registers the tag as the subscription state, and OPCClient_ItemChanged
 * caches good values in LastReadValue for later reads. InstallLicense tries once per process to
 * import an embedded registry file, and DataInterfaceStatus reports the outcome on
 * CurrentOPCServer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Dynamic;
using Module.IOInterface.Code;
using System.Linq;
using Library.DataRepositoryShared.Syncronization;
using OpcLabs.EasyOpc.DataAccess;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using ALNEVIO.RSProduction.Utils;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Windows;
using Microsoft.Win32;
using OpcLabs.EasyOpc.DataAccess.AddressSpace;

namespace Component.IOInterface.Devices.OPCServer;

public class GenericOPCServer : LegacyOPCBase
{
    public override string WriteValue(object newState, ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem tag)
    {
        try
        {
            // The tag's Adress is the default item ID; an OPCServerTag, when one exists and is
            // non-null, replaces it.
            string adress = ((dynamic)tag).Adress;
            if (TypeHelper.PropertyExist(tag, "OPCServerTag") && ((dynamic)tag).OPCServerTag != null)
            {
                // Get Tag in correct format
                adress = ((dynamic)tag).OPCServerTag.TagID;
            }
            string OPCTagFolderName = CurrentOPCServer.ServerAdress.ToString();
            string OPCServerName = CurrentOPCServer.Name.ToString();
            // Get Tag Value
            var currentstate = OPCClient.ReadItem(OPCTagFolderName, OPCServerName, adress);
            // Detect type
            object newStateTyped = newState;
            // The server's current value sets the target type, so a read must succeed before any
            // write; a null current value throws here and ends in the catch block.
            Type TagType = currentstate.Value.GetType();
            if (newStateTyped.GetType() != currentstate.Value.GetType())
            {
                // For example, a string "12" written to an Int32 item becomes the integer 12; a
                // value that cannot be converted throws and is reported through the catch block.
                newStateTyped = Convert.ChangeType(newState, TagType);

                ((dynamic)tag).WriteValue = newStateTyped.ToString();
            }
            // The converted newStateTyped is written; the converted value also reaches the tag's
            // WriteValue property.
            OPCClient.WriteItemValue(OPCTagFolderName, OPCServerName, adress, newStateTyped);
            // The value is read back after the write, so the caller gets what the server now holds
            // rather than what was sent.
            return OPCClient.GetPropertyValue((string)CurrentOPCServer.ServerAdress, (string)CurrentOPCServer.Name, adress, DAPropertyId.Value).ToString();
        }
        catch (Exception e)
        {
            _environment.Log.UnhandledException(e, LogSection);
            // A failed write returns the exception message, with the inner exception's message
            // appended when there is one, in place of a value.
            return e.Message + (e.InnerException?.ToString() != null ? " " + e.InnerException.Message : "");
        }
    }

    /// <summary>
    /// Each instance owns its own client; the ItemChanged handler and all subscriptions belong to
    /// this client.
    /// </summary>
    public EasyDAClient OPCClient = new EasyDAClient();

    /// <summary>
    /// Maps each subscription handle returned by SubscribeItem to the tag object that was passed as
    /// its state.
    /// </summary>
    private Dictionary<int, object> ActiveSubscriptions = new Dictionary<int, object>();

    /// <summary>
    /// Ensures the ItemChanged handler is attached only once, on the first subscription.
    /// </summary>
    private bool firstRun = true;

    /// <summary>
    /// Holds the last good value pushed by a subscription, as a string keyed by tag ID.
    /// </summary>
    private ThreadsafeGenericGuidDictionary<string> LastReadValue = new ThreadsafeGenericGuidDictionary<string>();

    public override IIOUnit clone()
    {
        // The clone shares the same CurrentOPCServer object but gets a new isolated client, and
        // starts with no subscriptions or cached values.
        var d = new GenericOPCServer();
        d.CurrentOPCServer = CurrentOPCServer;
        d.OPCClient.Isolated = true;
        return d;
    }

    public override string UnitModel
    {
        get { return "Generic OPCServer"; }
        // Assignments are ignored, so the model name stays fixed.
        set { }
    }

    [HandleProcessCorruptedStateExceptions]
    public override string ReadValue(object OPCInput)
    {
        string OPCTagFolderName = CurrentOPCServer.ServerAdress.ToString();

        string OPCServerName = CurrentOPCServer.Name.ToString();
        object tagoutput;
        string adress = ((dynamic)OPCInput).Adress;

        if (TypeHelper.PropertyExist((dynamic)OPCInput, "OPCServerTag") && ((dynamic)OPCInput).OPCServerTag != null)
        {
            adress = ((dynamic)OPCInput).OPCServerTag.TagID;
        }

        // A server-wide UseReadItem setting applies only to tags that have no InputMode of their
        // own.
        var UseReadItem = (CurrentOPCServer.UseReadItem && ((dynamic)OPCInput).InputMode == null);
        if (UseReadItem || (((dynamic)OPCInput).InputMode != null && ((dynamic)OPCInput).InputMode.ID == Guid.Parse("9dd37865-f4ae-444c-98eb-b0bf95a2659b")))
        {
            // A direct read also reports quality; a bad-quality result keeps the tag's
            // CurrentValue instead of taking the new value.
            var res = OPCClient.ReadItem(OPCTagFolderName, OPCServerName, adress);
            ((dynamic)OPCInput).Quality = res.Quality.ToString();
            if (res.Quality.IsGood)
            {
                tagoutput = res.Value;
            }
            else
            {
                tagoutput = ((dynamic)OPCInput).CurrentValue;
            }
            // Switching a tag to a polling mode drops any subscription it had, along with its
            // cached value.
            RemoveSubscription(OPCInput);
        }
        else if (((dynamic)OPCInput).InputMode == null || ((dynamic)OPCInput).InputMode.ID == Guid.Parse("3971fc49-0ca6-4695-b228-bea85b7a1c56"))
        {
            // This branch also handles tags with no InputMode whenever UseReadItem is off.
            tagoutput = OPCClient.GetPropertyValue((string)CurrentOPCServer.ServerAdress, (string)CurrentOPCServer.Name, adress, DAPropertyId.Value);
            RemoveSubscription(OPCInput);
        }
        else if (((dynamic)OPCInput).InputMode != null && ((dynamic)OPCInput).InputMode.ID == Guid.Parse("d1c51e9d-e84d-494a-b579-9bb79b898eaf"))
        {
            // The first read in subscription mode only registers the subscription, so it returns
            // CurrentValue until OPCClient_ItemChanged has stored a value.
            AddSubscription(OPCInput, adress);
            if (LastReadValue.ContainsKey(((dynamic)OPCInput).ID))
            {
                tagoutput = LastReadValue.GetItem(((dynamic)OPCInput).ID);
            }
            else
            {
                tagoutput = ((dynamic)OPCInput).CurrentValue;
            }
        }
        else
        {
            // An unrecognised InputMode performs no server access and returns the current value
            // unchanged.
            tagoutput = ((dynamic)OPCInput).CurrentValue;
        }

        return tagoutput?.ToString();
    }

    private void AddSubscription(dynamic OPCInput, string OPCAdress)
    {
        // The check compares tag objects in the handle map, so a tag is subscribed at most once.
        if (ActiveSubscriptions.Values.ToList().Contains(OPCInput))
        {
            return;
        }

        if (firstRun)
        {
            OPCClient.ItemChanged += OPCClient_ItemChanged;
            firstRun = false;
        }

        try
        {
            string OPCTagFolderName = (string)CurrentOPCServer.ServerAdress;

            string OPCServerName = (string)CurrentOPCServer.Name;

            var Adress = OPCAdress;

            var Refreshrate = (int)OPCInput.Refreshrate;
            // Refresh rates are floored at 100: a rate of 50 becomes 100, while 250 stays 250.
            if (Refreshrate <= 100)
            {
                Refreshrate = 100;
            }
            else
            {
                Refreshrate = (int)OPCInput.Refreshrate;
            }

            // Passing the tag as the state object lets OPCClient_ItemChanged find which tag
            // changed.
            int newSubscription = OPCClient.SubscribeItem(OPCTagFolderName, OPCServerName, Adress, Refreshrate,
                (object)OPCInput);
            ActiveSubscriptions.Add(newSubscription, OPCInput);
        }
        catch (Exception e)
        {
            _environment.Log.UnhandledException(e, LogSection);
        }
    }

    private void OPCClient_ItemChanged(object sender, EasyDAItemChangedEventArgs e)
    {
        // The state is the tag object that AddSubscription registered.
        var UpdateItem = (dynamic)e.Arguments.State;


        // Updates that carry no value are ignored entirely, so neither the quality nor the cache
        // changes.
        if (e.Vtq != null && e.Vtq.Value != null)
        {
            UpdateItem.Quality = e.Vtq.Quality.ToString();

            if (e.Vtq.Quality.IsGood)
            {
                // Only good-quality values reach the cache; for bad ones, only the quality string
                // is updated.
                LastReadValue.AddItem(UpdateItem.ID, e.Vtq.Value.ToString());
            }
        }
    }

    private void RemoveSubscription(dynamic OPCInput)
    {
        if (ActiveSubscriptions.Values.ToList().Contains(OPCInput))
        {
            // Finds the handle by comparing against the stored tag object, then removes that entry
            // and the tag's cached value.
            var RemovalKey = ActiveSubscriptions.FirstOrDefault(x => x.Value == OPCInput).Key;

            ActiveSubscriptions.Remove(RemovalKey);
            if (LastReadValue.ContainsKey(OPCInput.ID))
            {
                LastReadValue.RemoveItem(OPCInput.ID);
            }
        }
    }

    public override Guid DataInterfaceTypeGuid
    {
        get { return Guid.Parse("88a80047-e279-4673-b726-87cb757ac50c"); }
    }

    public override List<OPCTagFolder> GetOPCTagFolders()
    {
        return new List<OPCTagFolder>();
    }

    /// <summary>
    /// Walks the server's address space depth-first from the given node, with an empty item ID
    /// standing for the root, and returns only leaf items while flattening the branches.
    /// </summary>
    List<DANodeElement> GetNodesFromParent(DANodeElement parent)
    {
        List<DANodeElement> items = new();

        // The first browse argument is taken from ServerAdress and the second from Name, the same
        // order the read and write calls use.
        string OPCServerName = CurrentOPCServer.ServerAdress.ToString();

        string OPCTagFolderName = CurrentOPCServer.Name.ToString();

        var parameters = new DABrowseParameters();

        foreach (var node in OPCClient.BrowseNodes(OPCServerName, OPCTagFolderName,
                     parent != null ? parent.ItemId : "", parameters))
        {
            if (node.IsBranch)
            {
                items.AddRange(GetNodesFromParent(node));
            }
            else if (node.IsItem)
            {
                items.Add(node);
            }
        }

        return items;
    }

    public override bool DataInterfaceStatus()
    {
        try
        {
            // The status shown depends only on whether a licence is present; this method does not
            // contact the OPC server.
            if (!InstallLicense())
            {
                CurrentOPCServer.CurrentStatus = "No license installed.";
                return false;
            }
            CurrentOPCServer.CurrentStatus = "Connected";
            return true;
        }
        catch (Exception e)
        {
            CurrentOPCServer.CurrentStatus = "Error\n";
            CurrentOPCServer.CurrentStatus += e.Message;
            // Before the exception is rethrown, the status text is set to "Error" followed by the
            // exception message.
            throw e;
        }
    }

    /// <summary>
    /// Static, so the import is attempted at most once per process; later calls only check the
    /// registry.
    /// </summary>
    private static bool tryInstallLicense = true;
    public static bool InstallLicense()
    {
        if (tryInstallLicense)
        {
            tryInstallLicense = false;
            // If the licence key is already present, no import is attempted.
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Licensing\QuickOpc\Multipurpose") != null)
                return true;

            try
            {
                bool isElevated;
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    isElevated = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }

                // The embedded .reg resource is written to a uniquely named file in the temp
                // folder so that regedit can import it.
                string filename = Guid.NewGuid().ToString() + ".reg";
                var filepath = Path.Combine(System.Environment.GetEnvironmentVariable("temp"), filename);
                var str = "";
                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("OPCLicence2017.reg"));
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    str = reader.ReadToEnd();
                }
                File.WriteAllText(filepath, str);
                // Without administrator rights, an interactive session asks the user and then
                // starts an elevated regedit without waiting for it, so the final check may still
                // find no key; a non-interactive session gives up.
                if (!isElevated)
                {
                    if (System.Environment.UserInteractive)
                    {
                        if (MessageBox.Show(Environment.Current.GetLanguageString("QUICKOPCLIENT_LICENSEDIALOG:en-EN|This client is set to run as an OPC-Client and need administrator rights to install license. Continue?", true), "OPC Client", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // Request UAC dialog
                            var info = new ProcessStartInfo("regedit.exe", "/s \"" + filepath + "\"");
                            info.UseShellExecute = true;
                            info.Verb = "runas";

                            Process.Start(info);
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                {
                    // With administrator rights, the silent import runs and is awaited before the
                    // key is checked.
                    var t = Process.Start("regedit.exe", "/s \"" + filepath + "\"");
                    t.WaitForExit();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the result falls through to the registry
                // check below.
                Environment.Current.Log.UnhandledException(e, "Quick OPC Client driver");
            }
        }
        // The result reflects only whether the licence key exists once the attempt is over.
        return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Licensing\QuickOpc\Multipurpose") != null;
    }
}
