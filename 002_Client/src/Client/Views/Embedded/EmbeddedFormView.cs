/*
 * Embeds an existing Gtk widget by giving its owned handle to the base, along with a Form-type
 * result built on a new Connection, then sets Connection to the connection passed in.
 */
namespace Client.Views.Embedded
{
	using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
	using global::Client.Views.Embedded;
	using static Client.Helpers.BuilderHelper;
	using Daldevel.RemoteDesktopManager;

	public class EmbeddedFormView : BaseEmbeddedView
	{
		public EmbeddedFormView(Gtk.Widget form, Daldevel.RemoteDesktopManager.Business.Connection connection) 
			: base(new EmbeddedConnectionResult(ConnectionType.Form, new Daldevel.RemoteDesktopManager.Business.Connection(), OpenConnectionMode.Normal), form.OwnedHandle)
		{
			this.Connection = connection;
		}
	}
}
