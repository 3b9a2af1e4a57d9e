namespace Ixvedor.Library.Controls.Wizard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Ixvedor.Library.Controls.BasicDialog;

	/// <summary>
	/// Abstract base class of a dialog page: title, description, image, message and the
	/// control that createComponent makes.
	/// </summary>
	public abstract class DialogPage : IDialogPage, IMessageProvider
	{
		private string title;
		private string description;
		private string errorMessage;
		private string message;
		private int messageType = IMessageProviderFields.NONE;
		private Bitmap image;
		private Control component;

		protected DialogPage(string title, Bitmap titleImage)
		{
			this.title = title;
			this.image = titleImage;
		}

		public virtual string Title
		{
			get { return title; }
			set { title = value; }
		}

		public virtual string Description
		{
			get { return description; }
			set { description = value; }
		}

		public virtual string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; }
		}

		public virtual Bitmap Image
		{
			get { return image; }
			set { image = value; }
		}

		/// <summary>The form that holds the page's control, if any.</summary>
		public virtual ContainerControl Owner
		{
			get { return component == null ? null : component.FindForm(); }
		}

		/// <summary>The error message while there is one, else the message.</summary>
		public string Message
		{
			get { return errorMessage != null ? errorMessage : message; }
		}

		public int MessageType
		{
			get { return errorMessage != null ? IMessageProviderFields.ERROR : messageType; }
		}

		/// <param name="newType">One of IMessageProviderFields' NONE, INFORMATION, WARNING or ERROR</param>
		public virtual void setMessage(string newMessage, int newType)
		{
			message = newMessage;
			messageType = newType;
		}

		public Control GetComponent()
		{
			return component;
		}

		protected void SetComponent(Control component)
		{
			this.component = component;
		}

		public abstract void createComponent(ContainerControl parent);

		public virtual bool Visible
		{
			set
			{
				if (component != null)
					component.Visible = value;
			}
		}

		/// <summary>No help by default.</summary>
		public virtual void performHelp()
		{
		}

		public virtual void Dispose()
		{
			if (component != null)
				component.Dispose();
		}
	}
}
