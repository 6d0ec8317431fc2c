/*
 * Full-screen volume control that reads and writes the wave-out volume through coredll.dll. The
 * form keeps six fixed levels and maps each one to an embedded PNG. At construction it reads the
 * current level, builds hit-test geometry from the form bounds and queues background loads of the
 * images; each load hands back to the UI thread to refresh the display. Taps on the two bottom
 * strips step the level, a tap on the centre circle toggles mute, and taps or drags over five arc
 * polygons pick a level directly. A timer re-reads the device level, and painting goes through an
 * off-screen bitmap rebuilt on every resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SetVolume
{
	/// <summary>
	/// Summary description for FormMain.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Lets DoInvalidate marshal itself onto the UI thread through Control.Invoke.
		/// </summary>
		private delegate void DoInvalidateCallback();

		/// <summary>
		/// Each level repeats one 16-bit value in both halves of the int, which waveOutSetVolume
		/// reads as left and right channel, so both channels always move together. The value steps
		/// by 0x3333 per level, splitting 0..0xFFFF into five equal steps.
		/// </summary>
		public enum Volumes : int
		{
			OFF = 0x00000000,
			LOW = 0x33333333,
			NORMAL = 0x66666666,
			MEDIUM = unchecked((int)0x99999999),
			HIGH = unchecked((int)0xCCCCCCCC),
			VERY_HIGH = unchecked((int)0xFFFFFFFF)
		}

		/// <summary>
		/// Off-screen bitmap the size of the form, with backBuffer drawing into it; the two are
		/// created and disposed together.
		/// </summary>
		private System.Drawing.Bitmap backBufferBitmap;
		private Graphics backBuffer;

		/// <summary>
		/// Ordered lowest to highest. DecreaseVolume and IncreaseVolume step through this list by
		/// index, so its order defines what "one step" means.
		/// </summary>
		private List<Volumes> volumes = null;

		/// <summary>
		/// Level to restore when mute is toggled off; it is only meaningful while muted is true.
		/// </summary>
		private Volumes previousVol;
		private Volumes currentVol;

		/// <summary>
		/// Set only by MuteVolume; every other volume change clears it, so the next tap on the
		/// circle mutes again instead of restoring.
		/// </summary>
		private bool muted = false;

		#region Rectangles and polygones
		/// <summary>
		/// Hit areas rebuilt from Bounds by CreateRectanglesAndPolygones, so they stay valid only
		/// until the next resize.
		/// </summary>
		Rectangle recIncrease;
		Rectangle recDecrease;
		Rectangle recClose;
		List<Point> Circle;
		List<Point> Segment20;
		List<Point> Segment40;
		List<Point> Segment60;
		List<Point> Segment80;
		List<Point> Segment100;
		#endregion

		#region Converting volumes to images
		StringFormat stringFormat;
		System.Reflection.Assembly assembly = null;

		protected System.Drawing.Image imageMute;
		protected System.Drawing.Image image20;
		protected System.Drawing.Image image40;
		protected System.Drawing.Image image60;
		protected System.Drawing.Image image80;
		protected System.Drawing.Image image100;
		/// <summary>
		/// Image currently painted. It stays null until the matching bitmap has finished loading;
		/// OnPaint fills black meanwhile.
		/// </summary>
		protected System.Drawing.Image imageCurrent;
		private System.Windows.Forms.Timer timerVolumeChange;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Importing functions
		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern int waveOutSetVolume(System.IntPtr device, int volume);

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern int waveOutGetVolume(System.IntPtr device, ref int volume);

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern int AudioUpdateFromRegistry();
		#endregion

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must be set before LoadIcon and before any image loader runs, since all of them read
			// resources from it.
			assembly = System.Reflection.Assembly.GetExecutingAssembly();

			this.Icon = LoadIcon(assembly, "SetVolume.Program.ico");

			volumes = new List<Volumes>();
			volumes.Add(Volumes.OFF);
			volumes.Add(Volumes.LOW);
			volumes.Add(Volumes.NORMAL);
			volumes.Add(Volumes.MEDIUM);
			volumes.Add(Volumes.HIGH);
			volumes.Add(Volumes.VERY_HIGH);

			this.WindowState = FormWindowState.Maximized;

			stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;

			CreateBackBuffer();

			CreateRectanglesAndPolygones();

			// Read before LoadImages because the queue order depends on it.
			currentVol = Volume;

			// Create threads for images loading. This allows to quickly show interface and then load images
			LoadImages();
		}

		private void LoadImages()
		{
			// The bitmap for the level now on the device is queued first so it is the earliest to
			// start loading; the remaining bitmaps follow in the same order in every case.
			switch(currentVol)
			{
				case Volumes.OFF:
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
				case Volumes.LOW:
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
				case Volumes.NORMAL:
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
				case Volumes.MEDIUM:
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
				case Volumes.HIGH:
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
				case Volumes.VERY_HIGH:
					ThreadPool.QueueUserWorkItem(LoadImage100);
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					break;
				default:
					ThreadPool.QueueUserWorkItem(LoadImageMute);
					ThreadPool.QueueUserWorkItem(LoadImage20);
					ThreadPool.QueueUserWorkItem(LoadImage40);
					ThreadPool.QueueUserWorkItem(LoadImage60);
					ThreadPool.QueueUserWorkItem(LoadImage80);
					ThreadPool.QueueUserWorkItem(LoadImage100);
					break;
			}
		}

		/// <summary>
		/// InvalidateControl
		/// </summary>
		public void DoInvalidate()
		{
			// Image loaders call this from thread-pool threads; Invoke re-enters on the UI thread,
			// where the field and Invalidate may be touched.
			if(this.InvokeRequired)
			{
				this.Invoke(new DoInvalidateCallback(DoInvalidate));
				return;
			}

			// Recomputed from currentVol on each call, so the picture appears as soon as the
			// bitmap for the current level has been assigned; loads for other levels just trigger
			// a repaint.
			imageCurrent = VolumeToImage(currentVol);
			this.Invalidate();
		}

		#region Loading images in background from embedded resource
		/// <summary>
		/// Each loader assigns its field and then calls DoInvalidate, so a new bitmap is shown only
		/// once its field is set.
		/// </summary>
		private void LoadImageMute(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.0.png");
			imageMute = new Bitmap(imageStream);
			DoInvalidate();
		}

		private void LoadImage20(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.20.png");
			image20 = new Bitmap(imageStream);
			DoInvalidate();
		}

		private void LoadImage40(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.40.png");
			image40 = new Bitmap(imageStream);
			DoInvalidate();
		}

		private void LoadImage60(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.60.png");
			image60 = new Bitmap(imageStream);
			DoInvalidate();
		}

		private void LoadImage80(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.80.png");
			image80 = new Bitmap(imageStream);
			DoInvalidate();
		}

		private void LoadImage100(object state)
		{
			Stream imageStream = assembly.GetManifestResourceStream("SetVolume.Resources.100.png");
			image100 = new Bitmap(imageStream);
			DoInvalidate();
		}

		#endregion

		private void CreateRectanglesAndPolygones()
		{
			#region Create rectangles
			// Close box is the 25x25 square at the top-right; decrease and increase are the left
			// and right halves of a 50-pixel strip along the bottom.
			recClose = new Rectangle(this.Bounds.Width - 26, 0, 25, 25);
			recDecrease = new Rectangle(0, this.Bounds.Height - 51, (this.Bounds.Width / 2) - 1, 50);
			recIncrease = new Rectangle((this.Bounds.Width / 2), this.Bounds.Height - 51, (this.Bounds.Width / 2) - 1, 50);
			#endregion

			#region Create Mute button
			Circle = new List<Point>();
			int x, y;
			int bwidth = 120;
			int midrad = 25;
			// Mute circle radius is bwidth/2 = 60. Each arc band runs from radius midrad+width =
			// 65 to midrad+2*width = 105.
			int width = bwidth / 3;

			// Ten-degree steps give 36 vertices, ordered by increasing angle. With screen y
			// pointing down this is clockwise on screen, which ConvexPolygonContainsPoint relies
			// on when rightOriented is true.
			for (int i = 0; i < 360; i += 10)
			{
				double angle = ((i * 2d) * Math.PI) / 360d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (bwidth / 2), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (bwidth / 2), 0));
				Circle.Add(new Point(x, y));
			}
			#endregion

			#region Create 20% arc
			Segment20 = new List<Point>();

			// Here angle = i*2π/60, so each i is 6 degrees. The polygon walks the inner radius
			// forward over 12 points, then the outer radius backward over 12, closing a 66-degree
			// band; i = 18..29 spans 108° to 174°, lower left of centre.
			for (int i = 18; i < 30; i++)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width), 0));
				Segment20.Add(new Point(x, y));
			}
			for (int i = 29; i > 17; i--)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width + width), 0));
				Segment20.Add(new Point(x, y));
			}
			#endregion

			#region Create 40% arc
			Segment40 = new List<Point>();

			// Each band starts at the index where the previous one ended (29, 40, 51, 62), so
			// neighbouring bands share an edge and leave no gap.
			for (int i = 29; i < 41; i++)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width), 0));
				Segment40.Add(new Point(x, y));
			}
			for (int i = 40; i > 28; i--)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width + width), 0));
				Segment40.Add(new Point(x, y));
			}
			#endregion

			#region Create 60% arc
			Segment60 = new List<Point>();

			for (int i = 40; i < 52; i++)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width), 0));
				Segment60.Add(new Point(x, y));
			}
			for (int i = 51; i > 39; i--)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width + width), 0));
				Segment60.Add(new Point(x, y));
			}
			#endregion

			#region Create 80% arc
			Segment80 = new List<Point>();

			for (int i = 51; i < 63; i++)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width), 0));
				Segment80.Add(new Point(x, y));
			}
			for (int i = 62; i > 50; i--)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width + width), 0));
				Segment80.Add(new Point(x, y));
			}
			#endregion

			#region Create 100% arc
			Segment100 = new List<Point>();

			// i = 62..73 is 372°..438°, that is 12°..78°, so the five bands sweep clockwise from
			// the lower left over the top to the lower right.
			for (int i = 62; i < 74; i++)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round((Bounds.Width/2) + Math.Cos(angle) * (midrad + width), 0));
				y = Convert.ToInt32(Math.Round((Bounds.Height/2) + Math.Sin(angle) * (midrad + width), 0));
				Segment100.Add(new Point(x, y));
			}
			for (int i = 73; i > 61; i--)
			{
				double angle = ((i * 2d) * Math.PI) / 60d;

				x = Convert.ToInt32(Math.Round(Bounds.Width/2 + Math.Cos(angle) * (midrad + width + width), 0));
				y = Convert.ToInt32(Math.Round(Bounds.Height/2 + Math.Sin(angle) * (midrad + width + width), 0));
				Segment100.Add(new Point(x, y));
			}
			#endregion
		}

		#region Functions for getting and setting system volume
		public static Volumes Volume
		{
			get
			{
				int vol = 0;
				// Every read goes to the device, so callers always see the current system value
				// rather than a cached one.
				waveOutGetVolume(IntPtr.Zero, ref vol);

				switch(vol)
				{
					case (int)Volumes.OFF:
						return Volumes.OFF;
					case (int)Volumes.LOW:
						return Volumes.LOW;
					case (int)Volumes.NORMAL:
						return Volumes.NORMAL;
					case (int)Volumes.MEDIUM:
						return Volumes.MEDIUM;
					case (int)Volumes.HIGH:
						return Volumes.HIGH;
					case (int)Volumes.VERY_HIGH:
						return Volumes.VERY_HIGH;
					// Any raw value that is not one of the six levels reads as OFF. For example,
					// 0x80008000 returns OFF, which places it at index 0 for stepping.
					default:
						return Volumes.OFF;
				}
			}
			set
			{
				waveOutSetVolume(IntPtr.Zero, (int)value);
			}
		}
		#endregion

		/// <summary>
		/// Returns image corresponding given volume value
		/// </summary>
		private Image VolumeToImage(Volumes volume)
		{
			// Returns null for a level whose bitmap has not loaded yet.
			switch(volume)
			{
				case Volumes.OFF:
					return imageMute;
				case Volumes.LOW:
					return image20;
				case Volumes.NORMAL:
					return image40;
				case Volumes.MEDIUM:
					return image60;
				case Volumes.HIGH:
					return image80;
				case Volumes.VERY_HIGH:
					return image100;
				default:
					return imageMute;
			}
		}

		/// <summary>
		/// Changes current volume to previous one
		/// </summary>
		private void DecreaseVolume()
		{
			// Index comes from the device value. At OFF this gives -1 and nothing is written, but
			// currentVol and the image are still refreshed from the device.
			int index = volumes.IndexOf(Volume) - 1;
			if(index >= 0)
				Volume = volumes[index];

			currentVol = Volume;
			imageCurrent = VolumeToImage(currentVol);
			muted = false;

			this.Invalidate();
		}

		private void IncreaseVolume()
		{
			// At VERY_HIGH the index becomes 6, which is not below Count, so the level stays at
			// maximum.
			int index = volumes.IndexOf(Volume) + 1;
			if(index < volumes.Count)
				Volume = volumes[index];

			currentVol = Volume;
			imageCurrent = VolumeToImage(currentVol);
			muted = false;

			this.Invalidate();
		}

		private void SetVolume(Volumes volume)
		{
			Volume = volume;
			currentVol = volume;
			imageCurrent = VolumeToImage(currentVol);
			muted = false;

			this.Invalidate();
		}

		private void MuteVolume()
		{
			// The first call saves the live level and writes OFF. The second call writes the saved
			// level back, even if the device was changed in between.
			if(!muted)
			{
				previousVol = Volume;
				Volume = Volumes.OFF;
				muted = true;
			}
			else
			{
				Volume = previousVol;
				muted = false;
			}
			currentVol = Volume;
			imageCurrent = VolumeToImage(currentVol);

			this.Invalidate();
		}

		/// <summary>
		/// Auto set font size to allocated bounds
		/// </summary>
		public static Font AppropriateFont(Graphics g, float minFontSize, float maxFontSize, Size layoutSize, string s, Font f, out SizeF extent)
		{
			// Equal bounds mean a fixed size: that font is measured and returned unchanged.
			if(maxFontSize == minFontSize)
				f = new System.Drawing.Font(f.Name, minFontSize, f.Style);

			extent = g.MeasureString(s, f);

			if(maxFontSize <= minFontSize)
				return f;

			// The smaller ratio scales the text until it fills the tighter dimension. Example:
			// layout 100x40 and extent 50x10 give hRatio 4 and wRatio 2, so a 10pt font becomes
			// 20pt before clamping.
			float hRatio = layoutSize.Height / extent.Height;
			float wRatio = layoutSize.Width / extent.Width;
			float ratio = (hRatio < wRatio ? hRatio : wRatio);

			float newSize = f.Size * ratio;

			if(newSize < minFontSize)
				newSize = minFontSize;
			else if(newSize > maxFontSize)
				newSize = maxFontSize;

			// Measured again so extent matches the font that is returned.
			f = new System.Drawing.Font(f.Name, newSize, f.Style);
			extent = g.MeasureString(s, f);
			return f;
		}

		#region Event handlers
		/// <summary>
		/// Left empty so the default background fill never runs; every pixel comes from the back
		/// buffer in OnPaint.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if(backBuffer != null)
			{
				if(imageCurrent != null)
					backBuffer.DrawImage(imageCurrent, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
				else
					backBuffer.FillRectangle(Brushes.Black, e.ClipRectangle);
				e.Graphics.DrawImage(backBufferBitmap, 0, 0);
			}
			else
				base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The buffer size and every hit area depend on Bounds, so both are rebuilt before the
			// repaint.
			CreateBackBuffer();
			CreateRectanglesAndPolygones();
			this.Invalidate();
		}
		#endregion

		private void CleanupBackBuffer()
		{
			// Only the bitmap is tested because CreateBackBuffer always creates the bitmap and its
			// Graphics together.
			if(backBufferBitmap != null)
			{
				backBufferBitmap.Dispose();
				backBufferBitmap = null;
				backBuffer.Dispose();
				backBuffer = null;
			}
		}

		/// <summary>
		/// Creates a new background buffer
		/// </summary>
		private void CreateBackBuffer()
		{
			CleanupBackBuffer();
			backBufferBitmap = new System.Drawing.Bitmap(Bounds.Width, Bounds.Height);
			backBuffer = Graphics.FromImage(backBufferBitmap);
		}


		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			// Tests run in priority order and at most one action fires. The circle is tried before
			// the arcs, which lie outside its radius.
			if(recClose.Contains(e.X, e.Y))
				Application.Exit();
			else if(recDecrease.Contains(e.X, e.Y))
				DecreaseVolume();
			else if(recIncrease.Contains(e.X, e.Y))
				IncreaseVolume();
			else if(ConvexPolygonContainsPoint(Circle, new Point(e.X, e.Y), true))
				MuteVolume();
			else if(PolygonContainsPoint(Segment20, new Point(e.X, e.Y)))
				SetVolume(Volumes.LOW);
			else if(PolygonContainsPoint(Segment40, new Point(e.X, e.Y)))
				SetVolume(Volumes.NORMAL);
			else if(PolygonContainsPoint(Segment60, new Point(e.X, e.Y)))
				SetVolume(Volumes.MEDIUM);
			else if(PolygonContainsPoint(Segment80, new Point(e.X, e.Y)))
				SetVolume(Volumes.HIGH);
			else if(PolygonContainsPoint(Segment100, new Point(e.X, e.Y)))
				SetVolume(Volumes.VERY_HIGH);

			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			// Dragging across the bands sets the level continuously. The buttons and the circle
			// react only on release.
			if(PolygonContainsPoint(Segment20, new Point(e.X, e.Y)))
				SetVolume(Volumes.LOW);
			else if(PolygonContainsPoint(Segment40, new Point(e.X, e.Y)))
				SetVolume(Volumes.NORMAL);
			else if(PolygonContainsPoint(Segment60, new Point(e.X, e.Y)))
				SetVolume(Volumes.MEDIUM);
			else if(PolygonContainsPoint(Segment80, new Point(e.X, e.Y)))
				SetVolume(Volumes.HIGH);
			else if(PolygonContainsPoint(Segment100, new Point(e.X, e.Y)))
				SetVolume(Volumes.VERY_HIGH);

			base.OnMouseMove(e);
		}

		#region Point in polygon tests
		/// <summary>
		/// Determines if the given point is inside the polygon
		/// </summary>
		/// <param name="polygon">the vertices of polygon</param>
		/// <param name="p">the given point</param>
		/// <returns>true if the point is inside the polygon; otherwise, false</returns>
		private bool PolygonContainsPoint(List<Point> polygon, Point p)
		{
			// Even-odd ray test: every edge crossed by a vertical ray from p flips inside. The
			// half-open x test counts a shared vertex for just one of its two edges.
			Point p1, p2;
			bool inside = false;

			if(polygon.Count < 3)
				return inside;

			Point oldPoint = polygon[polygon.Count - 1];

			for(int i = 0; i < polygon.Count; i++)
			{
				Point newPoint = polygon[i];
				if(newPoint.X > oldPoint.X)
				{
					p1 = oldPoint;
					p2 = newPoint;
				}
				else
				{
					p1 = newPoint;
					p2 = oldPoint;
				}
				// The Y differences are cast to long, which also promotes the products to long.
				if((newPoint.X < p.X) == (p.X <= oldPoint.X) && ((long)p.Y - (long)p1.Y) * (p2.X - p1.X) < ((long)p2.Y - (long)p1.Y) * (p.X - p1.X))
					inside = !inside;

				oldPoint = newPoint;
			}

			return inside;
		}

		/// <summary>
		/// Checks if polygon contains point in O(n).
		/// </summary>
		/// <remarks>Based on original posting: http://www.openscenegraph.org/pipermail/osg-users/2007-April/058602.html.</remarks>
		bool ConvexPolygonContainsPoint(List<Point> polygon, Point point, bool rightOriented)
		{
			// Each edge from vertex i to i+1 is tested, and the closing edge from the last vertex
			// back to the first is checked on the final pass. The point is inside only if no edge
			// puts it on the wrong side, which is what t < 0 (or t > 0) marks.
			for (int i = 0; i < polygon.Count - 1; i++)
			{
				// Cross product of the edge vector with the vector to the point. For the centre of
				// the clockwise Circle it works out to r²·sin(step), which is positive.
				int t = (point.Y - polygon[i].Y)*(polygon[i + 1].X - polygon[i].X) - (point.X - polygon[i].X)*(polygon[i + 1].Y - polygon[i].Y);
				if (rightOriented)
				{
					if (t < 0)
					{
						return false;
					}
				}
				else if (t > 0)
				{
					return false;
				}

				if (i == polygon.Count - 2) // check last two points
				{
					t = (point.Y - polygon[polygon.Count - 1].Y)*(polygon[0].X - polygon[polygon.Count - 1].X) - (point.X - polygon[polygon.Count - 1].X)*(polygon[0].Y - polygon[polygon.Count - 1].Y);
					if (rightOriented)
					{
						if (t < 0)
						{
							return false;
						}
					}
					else if (t > 0)
					{
						return false;
					}
				}
			}
			return true;
		}
		#endregion

		private System.Drawing.Icon LoadIcon(System.Reflection.Assembly assembly, string resourceName)
		{
			try
			{
				Stream iconStream = assembly.GetManifestResourceStream(resourceName);
				return new Icon(iconStream);
			}
			catch
			{
				// Any failure, including a missing resource, is reported as this exception; thrown
				// from the constructor, it stops the form from being created.
				throw new ArgumentException("Can't load Icon from " + resourceName);
			}
		}

		#region Timer event handlers
		/// <summary>
		/// Timer for checking system volume change
		/// </summary>
		private void timerVolumeChange_Tick(object sender, EventArgs e)
		{
			// Polls the device so the picture follows level changes made elsewhere. Only the image
			// is updated; currentVol keeps its last value.
			imageCurrent = VolumeToImage(Volume);
			this.Invalidate();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Runs whether or not disposing is true, so the GDI bitmap and Graphics are released
			// even without an explicit Dispose call.
			CleanupBackBuffer();

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.timerVolumeChange = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// timerVolumeChange
			// 
			this.timerVolumeChange.Enabled = true;
			this.timerVolumeChange.Tick += new System.EventHandler(this.timerVolumeChange_Tick);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 320);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "FormMain";
			this.Text = "SetVolume";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}
		#endregion

	}
}
