using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SetVolume.Tests
{
	/// <summary>
	/// Drives the real dial through its own mouse handlers, at points computed from the form's
	/// size. The system level lives in the coredll stand-in's file, which the test command points
	/// at a temp file through COREDLL_VOLUME_FILE.
	/// </summary>
	public class FormMainTests : IDisposable
	{
		/// <summary>
		/// Opens the protected handlers and images of FormMain to the tests; nothing else.
		/// </summary>
		private class Dial : FormMain
		{
			public Image ShownImage { get { return imageCurrent; } }
			public Image[] Images { get { return new Image[] { imageMute, image20, image40, image60, image80, image100 }; } }
			public void Tap(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
			public void Drag(Point p) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0)); }
		}

		private static readonly FormMain.Volumes[] Levels = { FormMain.Volumes.OFF, FormMain.Volumes.LOW, FormMain.Volumes.NORMAL, FormMain.Volumes.MEDIUM, FormMain.Volumes.HIGH, FormMain.Volumes.VERY_HIGH };

		private Dial dial;

		private void Start(FormMain.Volumes level)
		{
			FormMain.Volume = level;
			dial = new Dial();
			dial.Show();
			Pump(() => Array.TrueForAll(dial.Images, i => i != null));
			// Each loader repaints through Invoke just after it sets its image; on Mono an Invoke
			// on a dial already disposed throws on the pool thread, so those calls must land first.
			for (int i = 0; i < 10; i++)
			{
				Thread.Sleep(10);
				Application.DoEvents();
			}
		}

		public void Dispose()
		{
			if (dial != null)
				dial.Dispose();
		}

		/// <summary>
		/// Runs the form's message loop until the condition holds, for five seconds at most.
		/// </summary>
		private static void Pump(Func<bool> until)
		{
			for (int i = 0; i < 500 && !until(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Application.DoEvents();
			Assert.True(until());
		}

		// Taps and the image are in client coordinates.
		private Point Centre { get { return new Point(dial.ClientSize.Width / 2, dial.ClientSize.Height / 2); } }
		private Point StepDown { get { return new Point(dial.ClientSize.Width / 4, dial.ClientSize.Height - 25); } }
		private Point StepUp { get { return new Point(dial.ClientSize.Width * 3 / 4, dial.ClientSize.Height - 25); } }

		/// <summary>
		/// The middle of the arc for a level (1 = 20 % … 5 = 100 %): the arcs lie between radius 65
		/// and 105 and run clockwise from 108° in 66° steps.
		/// </summary>
		private Point Arc(int level)
		{
			double angle = (141 + 66 * (level - 1)) * Math.PI / 180;
			return new Point(Centre.X + (int)Math.Round(Math.Cos(angle) * 85), Centre.Y + (int)Math.Round(Math.Sin(angle) * 85));
		}

		private void AssertLevel(FormMain.Volumes level)
		{
			Assert.Equal(level, FormMain.Volume);
			Assert.Same(dial.Images[Array.IndexOf(Levels, level)], dial.ShownImage);
		}

		[Fact]
		public void StartShowsTheCurrentLevelsImage()
		{
			Start(FormMain.Volumes.NORMAL);

			Assert.NotNull(dial.Icon);
			AssertLevel(FormMain.Volumes.NORMAL);
			using (Bitmap expected = new Bitmap(typeof(FormMain).Assembly.GetManifestResourceStream("SetVolume.Resources.40.png")))
				Assert.Equal(expected.GetPixel(0, 0), ((Bitmap)dial.ShownImage).GetPixel(0, 0));
		}

		[Fact]
		public void TapInTheLeftOfTheBottomStripStepsDown()
		{
			Start(FormMain.Volumes.LOW);
			dial.Tap(StepDown);
			AssertLevel(FormMain.Volumes.OFF);
		}

		[Fact]
		public void TapInTheRightOfTheBottomStripStepsUp()
		{
			Start(FormMain.Volumes.NORMAL);
			dial.Tap(StepUp);
			AssertLevel(FormMain.Volumes.MEDIUM);
		}

		[Fact]
		public void StepsStopAtOffAndAtFull()
		{
			Start(FormMain.Volumes.OFF);
			dial.Tap(StepDown);
			AssertLevel(FormMain.Volumes.OFF);

			FormMain.Volume = FormMain.Volumes.VERY_HIGH;
			dial.Tap(StepUp);
			AssertLevel(FormMain.Volumes.VERY_HIGH);
		}

		[Fact]
		public void AReadingOutsideTheLevelsCountsAsOffAndStepsUpToLow()
		{
			Start(FormMain.Volumes.HIGH);
			File.WriteAllText(Environment.GetEnvironmentVariable("COREDLL_VOLUME_FILE"), "0x12345678");
			Assert.Equal(FormMain.Volumes.OFF, FormMain.Volume);

			dial.Tap(StepUp);
			AssertLevel(FormMain.Volumes.LOW);
		}

		[Fact]
		public void TapOnEachArcSetsItsLevel()
		{
			Start(FormMain.Volumes.OFF);
			for (int level = 1; level < Levels.Length; level++)
			{
				dial.Tap(Arc(level));
				AssertLevel(Levels[level]);
			}
		}

		[Fact]
		public void DragAcrossTheArcsSetsEachLevelButNotTheCentre()
		{
			Start(FormMain.Volumes.OFF);
			dial.Drag(Arc(1));
			AssertLevel(FormMain.Volumes.LOW);
			dial.Drag(Arc(5));
			AssertLevel(FormMain.Volumes.VERY_HIGH);
			dial.Drag(Centre);
			AssertLevel(FormMain.Volumes.VERY_HIGH);
		}

		[Fact]
		public void TapInTheCentreMutesAndTheNextRestores()
		{
			Start(FormMain.Volumes.HIGH);
			dial.Tap(Centre);
			AssertLevel(FormMain.Volumes.OFF);
			dial.Tap(Centre);
			AssertLevel(FormMain.Volumes.HIGH);
		}

		[Fact]
		public void SettingALevelClearsTheMute()
		{
			Start(FormMain.Volumes.HIGH);
			dial.Tap(Centre);
			dial.Tap(Arc(2));
			AssertLevel(FormMain.Volumes.NORMAL);

			// Not muted any more, so the centre mutes again instead of restoring HIGH.
			dial.Tap(Centre);
			AssertLevel(FormMain.Volumes.OFF);
		}

		[Fact]
		public void TapInTheCloseBoxClosesTheDial()
		{
			Start(FormMain.Volumes.LOW);
			dial.Tap(new Point(dial.ClientSize.Width - 13, 12));
			Pump(() => !dial.Visible);
		}

		[Fact]
		public void DialFollowsALevelSetByAnotherProgram()
		{
			Start(FormMain.Volumes.LOW);
			File.WriteAllText(Environment.GetEnvironmentVariable("COREDLL_VOLUME_FILE"), "0xCCCCCCCC");
			Pump(() => dial.ShownImage == dial.Images[4]);
		}

		[Fact]
		public void VolumeSetsAndReadsEachLevel()
		{
			foreach (FormMain.Volumes level in Levels)
			{
				FormMain.Volume = level;
				Assert.Equal(level, FormMain.Volume);
			}
		}

		[Fact]
		public void AppropriateFontFitsTheStringBetweenItsSizes()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				SizeF extent;
				Font f = FormMain.AppropriateFont(g, 4, 200, new Size(200, 60), "100 %", SystemFonts.DefaultFont, out extent);
				Assert.InRange(f.Size, 4.01f, 199.99f);
				Assert.Equal(g.MeasureString("100 %", f), extent);
				Assert.True(extent.Width <= 210 && extent.Height <= 63);
				Assert.True(extent.Width >= 150 || extent.Height >= 45);
			}
		}

		[Fact]
		public void AppropriateFontKeepsWithinItsMinimumAndMaximum()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				SizeF extent;
				Assert.Equal(8, FormMain.AppropriateFont(g, 8, 20, new Size(2, 2), "100 %", SystemFonts.DefaultFont, out extent).Size);
				Assert.Equal(20, FormMain.AppropriateFont(g, 8, 20, new Size(2000, 2000), "100 %", SystemFonts.DefaultFont, out extent).Size);
				Font same = FormMain.AppropriateFont(g, 12, 12, new Size(2000, 2000), "100 %", SystemFonts.DefaultFont, out extent);
				Assert.Equal(12, same.Size);
				Assert.Equal(g.MeasureString("100 %", same), extent);
			}
		}
	}
}
