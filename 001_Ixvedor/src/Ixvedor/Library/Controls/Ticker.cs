using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixvedor.Library.Controls
{
	/// <summary>
	/// Summary description for Continuous Scroller.
	/// </summary>
	public class Ticker : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private MultilineRichTextBox rtfBox;
		private System.Windows.Forms.Timer _tickTimer;
		private int _currentStep;
		internal enum ScrollDirection 
		{ 
			Left, 
			Right, 
			Stop 
		}

		private System.Drawing.Point _currentPosition = new Point(0, 0);
		private ScrollDirection _currentDirection = ScrollDirection.Stop;
		public int Step = 1;
		public int Duration = 1000;
		private int _interval = 50;

		/// <summary>
		/// Ticker Constructor
		/// </summary>
		public Ticker()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Synchronize the default step to the RichTextBox's step
			this._currentStep = this.Step;

			// Initialize the timer
			_tickTimer               = new Timer();
			_tickTimer.Interval      = this._interval;
			_tickTimer.Tick         += new EventHandler(OnTimerTick);

			// register to the textbox's events to manage redraws
			rtfBox.SizeChanged      += new EventHandler(OnRtfBoxSizeChanged);
			rtfBox.TextChanged      += new EventHandler(OnRtfBoxTextChanged);
			rtfBox.MouseEnter       += new EventHandler(OnRtfBoxMouseEnter);
			rtfBox.MouseLeave       += new EventHandler(OnRtfBoxMouseLeave);
			this.SizeChanged        += new EventHandler(OnSizeChanged);
		}

		private void OnRtfBoxMouseLeave(object sender, EventArgs e)
		{
			// The box fills the control and takes the pointer, so its enter and leave are
			// forwarded to start and stop scrolling.
			OnMouseLeave(e);
		}

		private void OnRtfBoxMouseEnter(object sender, EventArgs e)
		{
			OnMouseEnter(e);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The timer is not in components, so it is stopped and disposed here.
				this._tickTimer.Stop();
				this._tickTimer.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.rtfBox = new Ixvedor.Library.Controls.MultilineRichTextBox();
            this.SuspendLayout();
            // 
            // rtfBox
            // 
            this.rtfBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.rtfBox.BackColor = System.Drawing.Color.White;
            this.rtfBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtfBox.Location = new System.Drawing.Point(0, 0);
            this.rtfBox.Name = "rtfBox";
            this.rtfBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.rtfBox.Size = new System.Drawing.Size(200, 100);
            this.rtfBox.TabIndex = 0;
            this.rtfBox.Text = "";
            this.rtfBox.WordWrap = false;
            // 
            // Ticker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rtfBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Ticker";
            this.Size = new System.Drawing.Size(200, 100);
            this.ResumeLayout(false);

		}
		#endregion

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.ComputeTimings())	this.StartMoving();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			StopMoving();
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			if (this.rtfBox.IsHandleCreated && !this.rtfBox.IsDisposed)
			{
				// This only grows the box; shrinking it would cut off text wider than the control.
				if (this.rtfBox.Width < this.Width)
				{
					this.rtfBox.Size = new Size(this.Width, this.rtfBox.Height);
				}
			}
		}

		private void OnRtfBoxTextChanged(object sender, EventArgs e)
		{
			int w = this.Width;
			if (w < this.rtfBox.PreferredSize.Width)
			{
				// WordWrap is off, so the preferred width keeps the whole line on one row; its
				// excess over the control width is the distance scrolled.
				w = this.rtfBox.PreferredSize.Width + 2;
			}
			this.rtfBox.Size = new Size(w, this.rtfBox.Height);
		}

		private void OnRtfBoxSizeChanged(object sender, EventArgs e)
		{
		}


		private void StartMoving()
		{
			this._tickTimer.Interval = this._interval;
			this._tickTimer.Start();
		}

		private void StopMoving()
		{
			this._tickTimer.Stop();
			// Reset so the next hover starts from the left edge.
			this.rtfBox.Location = new System.Drawing.Point(0, 0);
		}


		private void OnTimerTick(object sender, EventArgs e)
		{
			this.ScrollRtfBox();
		}

		private void ScrollRtfBox()
		{
			ScrollDirection nextDirection = this.CurrentDirection;

			if (nextDirection == ScrollDirection.Left)
				this.MoveLeft();
			if (nextDirection == ScrollDirection.Right)
				this.MoveRight();

			// The returned state is applied in the same tick, so a turn moves in the new direction
			// at once.
			this._currentDirection = nextDirection;
		}

		private void MoveLeft()
		{
			this.MoveByDelta(-this._currentStep);
		}

		private void MoveRight()
		{
			this.MoveByDelta(this._currentStep);
		}

		private void MoveByDelta(int delta)
		{
			this.rtfBox.Location = new System.Drawing.Point(this.rtfBox.Location.X + delta, this.rtfBox.Location.Y);
		}

		
		/// <summary>
		/// Finds the next step.
		/// </summary>
		private ScrollDirection CurrentDirection
		{
			// This getter also changes _currentStep, so read it once per tick, before moving.
			get
			{

				ScrollDirection nextState;
				// StateMachine
				// if box is smaller than window then there's no need to move
				if (this.rtfBox.Size.Width <= this.Size.Width)
					return ScrollDirection.Stop;

				// now start moving
				nextState = ScrollDirection.Stop;
				switch (this._currentDirection)
				{
					case ScrollDirection.Stop:
						// The first step
						// start move to left
						this._currentStep = this.Step;
						nextState = ScrollDirection.Left;
						break;
					case ScrollDirection.Left:
						// moving to left

						// check we need to change direction
						int boundaryX = this.rtfBox.Size.Width - this.Width;
						// True when the next step would pass the leftmost offset -boundaryX. With
						// boundaryX 30, X -29 and step 2, the last step is cut to 1 so the box
						// stops exactly at -30; the next tick gets 0 and turns right.
						if (boundaryX < -(this.rtfBox.Location.X - this._currentStep))
						{
							// ajust the last move to finish the box
							int adjustedMove = boundaryX + this.rtfBox.Location.X;
							if (adjustedMove == 0)
							{
								// go other side
								this._currentStep = this.Step;
								nextState = ScrollDirection.Right;
							}
							else
							{
								// adjust last move
								this._currentStep = adjustedMove;
								nextState = ScrollDirection.Left;
							}
						}
						else
						{
							nextState = ScrollDirection.Left;
						}

						break;
					case ScrollDirection.Right:
					{
						// moving to right

						// check we need to change direction
						Point pos = this.rtfBox.Location;
						// Same clamp on the right edge, so the box ends exactly at X 0 before
						// turning left.
						if (pos.X + this._currentStep > 0)
						{
							// ajust the last step to be stopped exactly to point 0
							int adjustedMove = 0 - this.rtfBox.Location.X;
							if (adjustedMove == 0)
							{
								// goo other side
								this._currentStep = this.Step;
								nextState = ScrollDirection.Left;
							}
							else
							{
								// adjust last move
								this._currentStep = adjustedMove;
								nextState = ScrollDirection.Right;
							}
						}
						else
						{
							nextState = ScrollDirection.Right;
						}
						break;
					}
				}

				return nextState;
			}
		}

		public RichTextBox RTF
		{
			get
			{
				return this.rtfBox;
			}
		}

		public int PreferredHeight
		{
			get
			{
				return this.rtfBox.PreferredHeight;
			}
		}

		private bool ComputeTimings()
		{
			// check that it s a scroller
			int diffSize = this.rtfBox.Width - this.Width;
			// The text fits, so there is no scrolling and the caller leaves the timer stopped.
			if (diffSize <= 0)
			{
				return false;
			}

			// Pixels to travel per millisecond of Duration. Above 0.03 the step grows instead of
			// the interval: 100 px with a 50 ms interval over 1000 ms gives 100*50/1000 = 5,
			// capped at 2 px per tick.
			if (diffSize / (double)this.Duration > 0.03)
			{
				// target 20 refreshes per second, undoing an interval stretched for shorter text
				this._interval = 50;
				this.Step = Math.Max(1, Math.Min(2, diffSize * this._interval / this.Duration));
				return true;
			}

			// target 20 refreshes per second
			this.Step = 1;
			// For slower cases the step stays at 1 px and the interval stretches, never below 50
			// ms. Integer division: 20 px over 1000 ms gives 50 ms, 10 px gives 100 ms.
			this._interval = Math.Max(50, this.Duration * this.Step / diffSize);
			return true;
		}

	}
}
