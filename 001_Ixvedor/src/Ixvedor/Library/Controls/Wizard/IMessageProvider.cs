/*
 * Exposes read-only message text plus an integer message type code.
 */
using System.Windows.Forms;

namespace Ixvedor.Library.Controls.Wizard {
	public interface IMessageProvider {
		#region " Public Properties "

		string Message { get; }

		int MessageType { get; }

		#endregion
	}
}
