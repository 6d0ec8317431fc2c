/*
 * Starts the application by running a FormMain message loop.
 */
using System;
using System.Windows.Forms;

namespace SetVolume
{
	static class Program
	{
		[MTAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
