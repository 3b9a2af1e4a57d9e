/*
 * Declares a disposable page contract that builds its control inside a parent container and
 * supplies its text and image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ixvedor.Library.Controls.Wizard {
	public interface IDialogPage : IDisposable {
		#region " Public Methods "

		Control GetComponent();

		void createComponent(ContainerControl parent);

		void performHelp();

		#endregion

		#region " Public Properties "

		string Description { get; set; }

		string ErrorMessage { get; }

		Bitmap Image { get; set; }

		string Message { get; }

		string Title { get; set; }

		/// <summary>
		/// Write-only: callers cannot read visibility back.
		/// </summary>
		bool Visible { set; }

		#endregion

	}
}
