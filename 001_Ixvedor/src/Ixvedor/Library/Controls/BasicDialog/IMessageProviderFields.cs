namespace Ixvedor.Library.Controls.BasicDialog
{
	/// <summary>
	/// The message types of IMessageProvider.MessageType and IWizardPage.setMessage.
	/// </summary>
	public sealed class IMessageProviderFields
	{
		public const int NONE = 0;
		public const int INFORMATION = 1;
		public const int WARNING = 2;
		public const int ERROR = 3;
	}
}
