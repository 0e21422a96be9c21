/*
 * Plays frame animations by loading bitmaps from the project resources named
 * "{AnimationName}_{frame}", with an optional second sequence for Image2 under the same frame
 * number. Animate resets the frame, loop and range state, loads the starting frame and starts a 50
 * ms WinForms timer. Each tick advances the frame and reloads the images; once the frame reaches
 * TotalFrames it wraps to StartingFrame and either counts a loop or stops and clears the loop
 * count. AnimationEnded is raised on every wrap, looping or not. While the timer runs, the public
 * Invalidate overloads do nothing, so only frame updates repaint the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	public class VirtualAnimatedControl : VirtualControl
	{
		private string p_AnimationName;
		private string p_AnimationName2;
		private int p_CurrentFrame;
		private System.Drawing.Bitmap p_Image2;
		private bool p_Loop;
		private int p_LoopCount;
		/// <summary>
		/// Drives frame advances on the UI thread; its Enabled flag is what IsAnimating reports.
		/// </summary>
		private Timer p_Timer;
		private int p_StartingFrame;
		private int p_TotalFrames;

		public event EventHandler AnimationEnded;
		public event EventHandler Image2Changed;
		public event EventHandler LoopChanged;
		public event EventHandler NewFrame;


		public string AnimationName
		{
			get
			{
				return p_AnimationName;
			}
		}
		public string AnimationName2
		{
			get
			{
				return p_AnimationName2;
			}
		}
		public int CurrentFrame
		{
			get
			{
				return p_CurrentFrame;
			}
			internal set
			{
				if (!p_CurrentFrame.Equals(value))
				{
					p_CurrentFrame = value;
					OnNewFrame(EventArgs.Empty);
				}
			}
		}
		public new Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				if (!base.ForeColor.Equals(value))
				{
					base.ForeColor = value;
					// Calls the base Invalidate directly, bypassing this class's override, so a
					// color change repaints even mid-animation.
					base.Invalidate();
				}
			}
		}
		public new Bitmap Image
		{
			get
			{
				return base.Image;
			}
			set
			{
				if (base.Image == null || !base.Image.Equals(value))
				{
					base.Image = value;
				}
			}
		}
		public Bitmap Image2
		{
			get
			{
				return p_Image2;
			}
			set
			{
				if (p_Image2 == null || !p_Image2.Equals(value))
				{
					p_Image2 = value;
					OnImage2Changed(EventArgs.Empty);
				}
			}
		}
		public bool IsAnimating
		{
			get
			{
				return p_Timer.Enabled;
			}
		}
		public bool Loop
		{
			get
			{
				return p_Loop;
			}
			set
			{
				if (!p_Loop.Equals(value))
				{
					p_Loop = value;
					OnLoopChanged(EventArgs.Empty);
				}
			}
		}
		public int LoopCount
		{
			get
			{
				return p_LoopCount;
			}
		}
		public int StartingFrame
		{
			get
			{
				return p_StartingFrame;
			}
		}
		public int TotalFrames
		{
			get
			{
				return p_TotalFrames;
			}
			set
			{
				if (!p_TotalFrames.Equals(value))
				{
					p_TotalFrames = value;
				}
			}
		}


		public VirtualAnimatedControl() :
			base()
		{
			try
			{
				p_AnimationName = String.Empty;
				p_CurrentFrame = 0;
				p_Loop = false;
				p_LoopCount = 0;
				p_StartingFrame = 0;
				p_Timer = new Timer();
				// 50 ms per tick gives about 20 frames per second.
				p_Timer.Interval = 50;
				p_Timer.Tick += p_Timer_Tick;
				p_TotalFrames = 0;
			}
			catch
			{
			}
		}


		private void p_Timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// CurrentFrame goes through the setter so NewFrame fires; with StartingFrame 0 and
				// TotalFrames 10, ticks load frames 1 to 10, and the tick that loads frame 10 also
				// wraps the field to 0 without raising NewFrame or reloading, so the next tick
				// shows frame 1.
				CurrentFrame = CurrentFrame + 1;
				UpdateImages();
				if (p_CurrentFrame >= p_TotalFrames)
				{
					// Loop back to the start
					p_CurrentFrame = p_StartingFrame;
					if (p_Loop)
					{
						// Increment the loop count
						p_LoopCount = p_LoopCount + 1;
					}
					else
					{
						p_LoopCount = 0;
						p_Timer.Stop();
					}
					// Raised whether the animation loops or stops, so handlers can check
					// IsAnimating or LoopCount to tell the cases apart.
					OnAnimationEnded(EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		public override void Invalidate()
		{
			// Suppressed while animating because UpdateImages repaints on every frame anyway.
			if (!IsAnimating)
				base.Invalidate();
		}
		public override void Invalidate(Rectangle bounds)
		{
			if (!IsAnimating)
				base.Invalidate(bounds);
		}


		public void Animate(string animationName, string animationName2 = "", int startingFrame = 0, int totalFrames = 0)
		{
			p_AnimationName = animationName;
			p_AnimationName2 = animationName2;
			p_CurrentFrame = startingFrame;
			p_LoopCount = 0;
			p_StartingFrame = startingFrame;
			p_TotalFrames = totalFrames;
			// The first frame is loaded before the timer starts so it is visible before the first
			// tick.
			UpdateImages();
			p_Timer.Start();
		}
		public void Stop(string animationName, string animationName2 = "", int startingFrame = 0, int totalFrames = 0)
		{
			// The timer is stopped first, so no later tick advances past the frame loaded below,
			// and Invalidate works normally again.
			p_Timer.Stop();
			p_AnimationName = animationName;
			p_AnimationName2 = animationName2;
			p_CurrentFrame = startingFrame;
			p_LoopCount = 0;
			p_StartingFrame = startingFrame;
			p_TotalFrames = totalFrames;
			UpdateImages();
		}
		private void UpdateImages()
		{
			try
			{
				// Set the image for the current frame
				this.Image = ((Bitmap)(Properties.Resources.ResourceManager.GetObject(string.Format("{0}_{1}", p_AnimationName, p_CurrentFrame), Properties.Resources.Culture)));
				if (!string.IsNullOrEmpty(p_AnimationName2))
				{
					// Set the image for the current frame
					this.Image2 = ((Bitmap)(Properties.Resources.ResourceManager.GetObject(string.Format("{0}_{1}", p_AnimationName2, p_CurrentFrame), Properties.Resources.Culture)));
				}
				// Force the drawing update
				base.Invalidate();
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		protected virtual void OnAnimationEnded(EventArgs e)
		{
			if (AnimationEnded != null)
				AnimationEnded(this, e);
		}
		protected virtual void OnImage2Changed(EventArgs e)
		{
			if (Image2Changed != null)
				Image2Changed(this, e);
		}
		protected virtual void OnLoopChanged(EventArgs e)
		{
			if (LoopChanged != null)
				LoopChanged(this, e);
		}
		protected virtual void OnNewFrame(EventArgs e)
		{
			if (NewFrame != null)
				NewFrame(this, e);
		}
	}
}
