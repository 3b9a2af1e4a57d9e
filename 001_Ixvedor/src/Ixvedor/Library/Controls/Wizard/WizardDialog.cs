using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ixvedor.Library.Controls.BasicDialog;
using Ixvedor.Library.Controls.Listener;
using Ixvedor.Library.Controls.Wizard;


namespace Ixvedor.Library.Controls.Wizard
{
	/// <summary>
	/// Hosts the pages of an IWizard. createdWizards holds every wizard whose page contents were
	/// built, each only once. nestedWizards is the path of wizards visited so far, and its last
	/// entry is the current wizard.
	/// </summary>
	public class WizardDialog : Form, IWizardContainer, IPageChangeProvider
	{
		private IWizard wizard = null;
		private ArrayList createdWizards = new ArrayList();
		private ArrayList nestedWizards = new ArrayList();
		private IWizardPage currentPage;
		private string pageMessage = null;
		private int pageMessageType = IMessageProviderFields.NONE;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;		
		private bool isMovingToPreviousPage = false;
		private System.Windows.Forms.ContainerControl pageContainer;
		private System.Windows.Forms.Panel msgPanel;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Label messageLabel;
		private Size pageSize = new Size(500, 400);
		private int barHeight = 66;
		private ArrayList toBeDisposed = new ArrayList();
		private bool disposed = false;
		private ListenerList pageChangedListeners = new ListenerList(3);

		/// <summary>
		/// Create a new Wizard
		/// </summary>
		/// <param name="owner"> The form that the wizard will be returned to when done</param>
		/// <param name="newWizard"> The wizard that will have focus when the wizard starts.</param>
		public WizardDialog(System.Windows.Forms.Form owner, IWizard newWizard) : base()
		{
			Owner = owner;
			// Must be set before initComponents, which reads the wizard for pages, fonts and
			// buttons. pageContainer is still null here, so the setter skips createPageContents
			// and initComponents builds the pages itself.
			this.Wizard = newWizard;
			initComponents();
			this.Closing += new System.ComponentModel.CancelEventHandler(FormIsClosing);
			this.Load += new EventHandler(WizardDialog_Load);
		}

		~WizardDialog()
		{
			Dispose(false);
		}

		/*
		 * @see IWizardContainer#CurrentPage
		 */
		public virtual IWizardPage CurrentPage
		{
			get
			{
				return this.currentPage;
			}
		}

		/*
		 * @see IWizardContainer#SelectedPage
		 */
		public IWizardPage SelectedPage
		{
			get 
			{
				return CurrentPage;
			}
		}

		/// <summary>
		/// Write-only. Back and next exist only when the wizard needs them, hence the null checks.
		/// Cancel is never touched.
		/// </summary>
		public bool EnableNavigation
		{
			set
			{
				if(backButton != null)
					backButton.Enabled = value;
				if(nextButton != null)
					nextButton.Enabled = value;
				if(finishButton != null)
					finishButton.Enabled = value;
			}
		}

		/**
		 *  Gets or sets the wizard this dialog is currently displaying.
		 *  Should be called within the constructor right away.
		 *  <p>
		 *  Internally, the dialog also creates pages for all of the nested wizards.
		 *  This allows us to flip through a series of wizards using a single
		 *  dialog; it is also the mechanism that supports conditional branching
		 *  since nested wizards can be created based on the results of earlier
		 *  nested wizards.
		 *  </p>
		 */
		protected internal virtual IWizard Wizard
		{
			get
			{
				return this.wizard;
			}
			set
			{
				this.wizard = value;
				this.wizard.Container = this;
	
				// The first visit to a wizard builds its page contents and pushes it onto the
				// path.
				if (!this.createdWizards.Contains(this.wizard))
				{
					// Wizard was not fully initialized
					this.createdWizards.Add(this.wizard);
					this.nestedWizards.Add(this.wizard);
					if (this.pageContainer != null)
					{
						createPageContents();
					}
				}
				else
				{
					// Add wizard to the nested list unless it is a step back
					int size = this.nestedWizards.Count;
					// A revisit to the wizard just below the top counts as a step back and pops
					// the top. Any other revisit pushes. With path [A, B], switching to A gives
					// [A]. Switching to C gives [A, B, C].
					if (size >= 2 && this.nestedWizards[size - 2] == this.wizard)
					{
						this.nestedWizards.RemoveAt(size - 1);
					}
					else
					{
						this.nestedWizards.Add(this.wizard);
					}
				}
			}
		}

		/*
		 * @see IWizardContainer#showPage(IWizardPage)
		 */
		public virtual void showPage(IWizardPage page)
		{
			// Returning early for the current page keeps its PreviousPage link from being
			// overwritten.
			if (page == null || page == this.currentPage)
			{
				return;
			}
	
			// Going forward records where the page was reached from, so back can return there.
			// Going back must not rewrite that link. Otherwise, after A to B and back,
			// A.PreviousPage would become B. The flag set by backPressed is consumed here.
			if (!this.isMovingToPreviousPage)
			{
				page.PreviousPage = this.currentPage;
			}
			else
			{
				this.isMovingToPreviousPage = false;
			}
	
			updateForPage(page);
		}

		/*
		 * @see IWizardContainer#jumpToPage(IWizardPage)
		 */
		public virtual void jumpToPage(IWizardPage page)
		{
			// show the new wizard page only if it's something different, and non-null
			if (page == null || page == this.currentPage)
			{
				return;
			}
	
			updateForPage(page);
		}

		/**
		 *  Updates the enabled state of the buttons to reflect
		 *  the state of the current wizard and update its UI.
		 */
		public virtual void updateButtons()
		{
			// Requires currentPage to be non-null. Finish always exists, but back and next may be
			// null.
			bool canFlipToNextPageFlag = false;
			bool canFinishFlag = wizard.canFinish();

			// update all button enable states
			if (backButton != null)
				backButton.Enabled = (currentPage.PreviousPage != null);
			if (nextButton != null)
			{
				canFlipToNextPageFlag = currentPage.canFlipToNextPage();
				nextButton.Enabled = canFlipToNextPageFlag;
			}
			finishButton.Enabled = canFinishFlag;
		}

		/**
		 *  Updates the message shown in the page's
		 *  message line to reflect the latest page message.
		 *  The page message is display at the top of
		 *  the dialog.
		 */
		public virtual void updateMessage()
		{
			if (currentPage == null)
			{
				return;
			}
	
			pageMessage = currentPage.Message;
			// A message type is taken only from pages that implement IMessageProvider and
			// currently have a message.
			if (pageMessage != null && currentPage is IMessageProvider)
			{
				pageMessageType = ((IMessageProvider)currentPage).MessageType;
			}
			else
			{
				pageMessageType = IMessageProviderFields.NONE;
			}
	
			// With no message, the page description is shown in black. A message is shown in red.
			if (pageMessage == null)
			{
				this.messageLabel.Text = currentPage.Description; // show normal instead
				this.messageLabel.ForeColor = Color.Black;
				return;
			}

			this.messageLabel.Text = pageMessage;
			this.messageLabel.ForeColor = Color.Red;
		}

		/*
		 * Updates the title bar section of the wizard.
		 */
		public virtual void updateTitleBar()
		{
			string title = null;
			if (currentPage != null)
				title = currentPage.Title;
			if (title == null)
				title = " " ;
			this.titleLabel.Text = title;
	
			updateMessage();
		}

		/**
		 * Updates the window title to reflect the current
		 * wizard currently being shown.
		 */
		public virtual void updateWindowTitle()
		{
			string wizardTitle = wizard.WindowTitle;
			if (wizardTitle == null)
				wizardTitle = "";

			this.Text = wizardTitle;
		}

		/**
		 * Adds a listener for page changes in this example. Has no effect if an
		 * identical listener is already registered.
		 *
		 * @param listener a page changed listener
		 */
		public virtual void addPageChangedListener(IPageChangedListener listener)
		{
			pageChangedListeners.add(listener);
		}

		/*
		 * @see IPageChangedProvider#removePageChangedListener(IPageChangedListener)
		 */
		public virtual void removePageChangedListener(IPageChangedListener listener)
		{
			pageChangedListeners.remove(listener);
		}

		/*
		 *  Handles a press of the back button.
		 *  Shows the previous page and updates the dialog's controls
		 */
		protected virtual void backPressed()
		{
			IWizardPage page = currentPage.PreviousPage;
			if (page == null)
			{
				return;
			}
	
			// Tells showPage not to overwrite the target's PreviousPage.
			this.isMovingToPreviousPage = true;
			showPage(page);
		}

		/*
		 *  Handles a press of the cancel button.
		 *  Hides the dialog.
		 */
		protected virtual void cancelPressed()
		{
			// Only hides the dialog. It is also reached from the Closing handler.
			this.Visible = false;
		}

		/**
		 * Creates and returns the contents of this dialog's
		 * button bar
		 *
		 * @return the button bar control
		 */
		protected virtual Panel createButtonBar()
		{
			// When false, backButton and nextButton stay null and are not placed in the bar.
			bool needsPrevAndNextButtons = wizard.needsPreviousAndNextButtons();

			if (needsPrevAndNextButtons) {
				backButton = new Button();
				backButton.Text = "&Back";
				nextButton = new Button();
				nextButton.Text = "&Next";

				backButton.Click += new EventHandler(OnButtonClick);
				nextButton.Click += new EventHandler(OnButtonClick);
			}

			finishButton = new Button();
			finishButton.Text = "&Finish";
			cancelButton = new Button();
			cancelButton.Text = "&Cancel";

			finishButton.Click += new EventHandler(OnButtonClick);
			cancelButton.Click += new EventHandler(OnButtonClick);
			
			Panel panel;
			if (needsPrevAndNextButtons) {
				panel = BuildRightAlignedBar(new Button[]{backButton, nextButton, finishButton, cancelButton});
				} 
			else {
				panel = BuildRightAlignedBar(new Button[]{finishButton, cancelButton});
				}			

			return panel;
		}

		protected internal virtual void initComponents() 
		{
			// Pages must exist before createPageContents iterates wizard.Pages.
			wizard.addPages(); // ensure pages are created

			SuspendLayout();
			msgPanel = createMessageContainer();
			buttonPanel = createButtonBar();
			pageContainer = new ContainerControl();
			
			msgPanel.Dock = DockStyle.Top;
			msgPanel.Location = new Point(0, 0);
			msgPanel.Name = "msgPanel";
			msgPanel.TabIndex = 0;

			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Name = "buttonPanel";			
			buttonPanel.TabIndex = 1;
						
			pageContainer.Dock = DockStyle.Fill;
			pageContainer.Location = new Point(0, barHeight);
			pageContainer.Name = "pagePanel";			
			pageContainer.TabIndex = 2;

			AutoScaleBaseSize = new Size(5, 13);
			// Docking is laid out from the last added control backwards. The top and bottom bars
			// therefore claim their edges before pageContainer fills the remainder.
			Controls.Add(pageContainer);
			Controls.Add(buttonPanel);
			Controls.Add(msgPanel);

			Name = "WizardDialog";
			// Uses the heights of both bars and the width of the button bar to size the client
			// area, so it must run after they are created.
			createPageContents();	
			showStartingPage();
			
			ResumeLayout(false);

			// Entries may be null. Dispose skips nulls.
			toBeDisposed.Add(backButton);
			toBeDisposed.Add(nextButton);
			toBeDisposed.Add(finishButton);
			toBeDisposed.Add(cancelButton);
			toBeDisposed.Add(helpButton);
			toBeDisposed.Add(msgPanel);
			toBeDisposed.Add(buttonPanel);
			toBeDisposed.Add(pageContainer);
		}

		/*
		 * Handles a press of the finish button.
		 */
		protected internal virtual void finishPressed() 
		{
			// The current wizard finishes first. Only if it succeeds do the earlier wizards on the
			// path finish, and their results are ignored. The loop stops at Count - 1 because the
			// last entry is the current wizard.
			if (wizard.performFinish()){
				for (int i = 0; i < this.nestedWizards.Count - 1; i++) 
				{
					((IWizard) this.nestedWizards[i]).performFinish();
				}
				this.Visible = false;
			}
		}

		/*
		 * Handle a press of the help button
		 *
		 */
		protected internal virtual void helpPressed()
		{
			if (this.currentPage != null)
				this.currentPage.performHelp();
		}

		/*
		 * Handles a press of the next button.
		 * Shows the next page and updates the dialog's controls
		 */
		protected internal virtual void nextPressed()
		{
			IWizardPage page = currentPage.NextPage;
			if (page == null)
			{
				return;
			}
			showPage(page);
		}

		/*
		 * Updates the basic wizard dialog controls to reflect the
		 * state of the currently active page.
		 */
		protected internal virtual void update()
		{
			updateWindowTitle();
			updateTitleBar();
			updateButtons();
	
			// notify listeners that we are changing pages							
			firePageChanged(new PageChangedEvent(this, this.CurrentPage));
		}

		/**
		 * Notify listeners that we are changing pages.
		 */
		protected internal virtual void firePageChanged(PageChangedEvent pageChangedEvent)
		{
			// Listeners run synchronously, in the order the list yields them.
			foreach (IPageChangedListener listener in pageChangedListeners.Listeners) {
				listener.pageChanged(pageChangedEvent);
			}
		}

		/// <summary>
		/// e.Cancel is left unset, so the close goes ahead after the dialog is hidden.
		/// </summary>
		private void FormIsClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			cancelPressed();
		}

		/// <summary> Utility for constructing panels with a 'right-aligned' layout, and a divider line as a separator at the top
		/// divider line positions at top of panel
		/// </summary>
		/// <param name="buttons">Array of buttons to use as the main component of this panel
		/// </param>
		private Panel BuildRightAlignedBar(Button[] buttons) 
		{
			// Panel with a divider line
			Ixvedor.Library.Controls.Divider.DividerPanel panel = new Controls.Divider.DividerPanel();
			panel.SuspendLayout();

			Size buttonSize = new Size(72, 24);			
			int buttonMarginSize = 16;

			panel.AllowDrop = true;  
			panel.BorderSide = System.Windows.Forms.Border3DSide.Top;			
			panel.Controls.AddRange(buttons);			
			panel.Dock = DockStyle.Bottom;

			panel.Name = "dividerPanel";			

			// Each button takes its width plus one margin, and one extra margin follows the last.
			// With 4 buttons: (72 + 16) * 4 + 16 = 368 wide and 24 + 2 * 16 = 56 high.
			panel.Size = new Size((buttonSize.Width + buttonMarginSize)*buttons.Length + buttonMarginSize, buttonSize.Height + 2*buttonMarginSize);
			panel.TabIndex = 0;

			// Buttons of the panel
			for (int i = 0; i < buttons.Length; i++) {
				
				Button b = buttons[i];
				b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				// Button i sits (n - i) slots from the right edge. With n = 4 and width 368, x
				// runs 16, 104, 192, 280, leaving 16 pixels on the right. The bottom-right anchor
				// keeps these offsets when the bar widens.
				b.Location = new Point(panel.Size.Width - (buttonSize.Width + buttonMarginSize) * (buttons.Length - i), 17);
				b.Size = buttonSize;
				b.TabIndex = i;
			}
			panel.ResumeLayout(false);
			return panel;
		}

		private void OnButtonClick(object sender, EventArgs e)
		{
			if (sender == backButton)
			{
				backPressed();
				return;
			}
			if (sender == nextButton)
			{
				nextPressed();
				return;
			}
			if (sender == finishButton)
			{
				finishPressed();
				return;
			}
			if (sender == cancelButton)
			{
				cancelPressed();
				return;
			}
			throw new ArgumentException("Unknown action source: " + sender.ToString());
		}

	/**
	 * Create the things that always appear in the upper section of the dialog
	 */
		private Panel createMessageContainer()
		{
			// The name must match the embedded resource exactly. Otherwise the stream is null and
			// creating the Bitmap fails.
			System.IO.Stream stream = Assembly.GetAssembly(typeof(WizardDialog)).GetManifestResourceStream("Ixvedor.Library.Controls.Wizard.wizard.gif");
			Bitmap pic = new Bitmap(stream);
			// The picture box does not dispose its image, so the dialog disposes both.
			toBeDisposed.Add(pic);
			toBeDisposed.Add(stream);
		
			Ixvedor.Library.Controls.Divider.DividerPanel dividerPanel = new Controls.Divider.DividerPanel();
			PictureBox pictureBox = new PictureBox();
			titleLabel = new Label();
			messageLabel = new Label();

			dividerPanel.SuspendLayout();

			int marginSize = 16;
			titleLabel.Location = new System.Drawing.Point(marginSize, 8);
			// The label stops where the picture begins. With a 100-pixel image: 500 - 100 - 16 =
			// 384.
			titleLabel.Size = new System.Drawing.Size(pageSize.Width - pic.Width - marginSize, 16);
			titleLabel.TabIndex = 0;
			titleLabel.Text = "";
			titleLabel.BackColor = wizard.TitleBarColor;
			titleLabel.AutoSize = true;
			titleLabel.Font = wizard.TitleFont;


			marginSize = 30;
			messageLabel.Location = new System.Drawing.Point(marginSize, 32);
			messageLabel.Name = "messageLabel";
			messageLabel.Size = new System.Drawing.Size(pageSize.Width - pic.Width - marginSize, 16);
			messageLabel.TabIndex = 0;
			messageLabel.Text = "";
			messageLabel.BackColor = wizard.TitleBarColor;
			messageLabel.AutoSize = true;
			messageLabel.Font = wizard.MessageFont;


			pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pictureBox.Image = pic;
			// The picture is pinned to the right edge of the page width and anchored top-right.
			pictureBox.Location = new Point(pageSize.Width - pic.Width, 0);
			pictureBox.Name = "pictureBox";
			pictureBox.Size = new Size(pic.Width, pic.Height);
			pictureBox.TabIndex = 0;
			pictureBox.TabStop = false;

			dividerPanel.AllowDrop = true;  
			dividerPanel.BorderSide = System.Windows.Forms.Border3DSide.Bottom;
			dividerPanel.Controls.Add(pictureBox);
			dividerPanel.Controls.Add(titleLabel);
			dividerPanel.Controls.Add(messageLabel);
			dividerPanel.Dock = DockStyle.Top;

			
			dividerPanel.Location = new Point(0, 0);
			dividerPanel.Name = "dividerPanel";
			// A bit of hacking here to make the divider pixel work out right
			dividerPanel.Size = new Size(pageSize.Width, barHeight + 2);
			dividerPanel.BackColor = wizard.TitleBarColor;
			dividerPanel.TabIndex = 1;

			dividerPanel.ResumeLayout(false);

			return dividerPanel;
		}

		private void createPageContents()
		{
			wizard.createPageContent(this.pageContainer);

			this.pageContainer.SuspendLayout();

			int maxWidth = 0;
			int maxHeight = 0;
			// Every page control is added hidden. The container takes the largest width and height
			// so every page fits. Pages of 400x300 and 450x250 give 450x300.
			foreach (IWizardPage page in wizard.Pages) {
				Control c = page.GetComponent();
				if (c != null) {
					this.pageContainer.Controls.Add(c);
					c.Visible = false;
					maxWidth = Math.Max(maxWidth, c.Width);
					maxHeight = Math.Max(maxHeight, c.Height);
				}
			}
			this.pageContainer.Size = new Size(maxWidth, maxHeight);

			this.pageContainer.ResumeLayout(false);

			// Width is the wider of the pages and the button bar. Height is the sum of the two
			// bars and the pages.
			this.SetClientSizeCore(Math.Max(pageContainer.Width, buttonPanel.Width), msgPanel.Height + pageContainer.Height + buttonPanel.Height); 
		}

		/*
		 * Updates this dialog for a given page.  Flips to the new page (assumed to be
		 * already created), hides the old page, and
		 * updates the rest of this dialog accordingly.
		 *
		 * @param newPage - the new, non-null wizard page. (must be already created).
		 */
		private void updateForPage(IWizardPage page)
		{
			// A page from another wizard switches wizards. The setter then updates the path and
			// builds that wizard's pages on first visit.
			if (this.wizard != page.Wizard) {
				this.Wizard = page.Wizard;
			}

			// ensure new page is initially invisible and composited before any resizing operations
			if (page.GetComponent() == null) {
				page.createComponent(this.pageContainer);
	            if (page.GetComponent() == null) {
					throw new System.NullReferenceException();
				}
			}
	
			// do not dispose the old page, as we will need to restore it
			// if the user presses back.
			IWizardPage oldPage = this.currentPage;

			this.currentPage = page;
	
			// the page should be visible now since it was made invisible in createPageContents
			if (oldPage != null)
				oldPage.Visible = false;
			this.currentPage.Visible = true;
			
			update();
		}

		/*
		 * Shows the starting page of the wizard.
		 */
		private void showStartingPage()
		{
			currentPage = wizard.StartingPage;
			// With no starting page, currentPage stays null and update is not called, so buttons
			// and title keep their initial state.
			if (currentPage == null) {
				return; 
			}		
				
			// ensure new page is initially invisible and composited before any resizing operations
			if (currentPage.GetComponent() == null) {
		       currentPage.createComponent(this.pageContainer);
		       if (currentPage.GetComponent() == null) {
				     throw new System.NullReferenceException();
				}
			}
			currentPage.Visible = true;
			update();
		}
		
		private void WizardDialog_Load(object sender, EventArgs e)
		{
			// Versions from 5.1 on are restyled. Restyling happens only when a manifest file sits
			// beside the executable.
			if (System.Environment.OSVersion.Version >= new Version(5, 1))
			{
				if (System.IO.File.Exists(Application.ExecutablePath + ".manifest"))
				{
					for(int i = 0; i < this.Controls.Count; i++)
					{
						// Only types whose direct base is ButtonBase match. A subclass of Button
						// does not.
						if (this.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase)) 
						{ ( (ButtonBase) this.Controls[i]).FlatStyle = System.Windows.Forms.FlatStyle.System; }
              
						RecursivelyFormatForWinXP(this.Controls[i]);
					}
				}
			}
		}

		private void RecursivelyFormatForWinXP(Control control)
		{
			for(int i = 0; i < control.Controls.Count; i++)
			{
				if ( control.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase)) 
				{ ( (ButtonBase) control.Controls[i]).FlatStyle = System.Windows.Forms.FlatStyle.System; }
          
				if (control.Controls.Count > 0) { RecursivelyFormatForWinXP(control.Controls[i]); }
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing) 
				{
					foreach (System.IDisposable o in toBeDisposed) {
						if (o != null) {
							o.Dispose();
						}
					}
					// The cast requires every entry to be the concrete Wizard class, or an
					// InvalidCastException is thrown.
					foreach (Ixvedor.Library.Controls.Wizard.Wizard wz in createdWizards) {
						wz.Dispose(); // uncache page and dialog images
					}
					foreach (Ixvedor.Library.Controls.Wizard.Wizard wz in nestedWizards){
						wz.Dispose(); // uncache page and dialog images
					}
					foreach (Control control in this.Controls)
					{
						if (control != null)
							control.Dispose();
					}
					if (this.pageChangedListeners != null)
						this.pageChangedListeners.clear();
				}
				base.Dispose(disposing);
			}
			disposed = true;
		}

   /// <summary>
   /// Explicit implementation exposing Form.Owner through the interface.
   /// </summary>
   Form IWizardContainer.Owner {
        get {
            return Owner;
        }
    }
}
}
