/*
 * Handler signature for the settings-changed event: a sender plus typed event arguments.
 */
namespace DataRepositoryShared.Syncronization
{
	public delegate void SettingsChanged(object sender, SettingsChangedEventArgs e);
}
