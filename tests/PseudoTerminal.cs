using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Xunit;

//A pseudo-terminal: its master is the controller's end of the line, its other end the serial port the program opens
public static class PseudoTerminal
{
	[DllImport("libc")] private static extern int posix_openpt(int flags);
	[DllImport("libc")] private static extern int grantpt(int fd);
	[DllImport("libc")] private static extern int unlockpt(int fd);
	[DllImport("libc")] private static extern IntPtr ptsname(int fd);
	[DllImport("libc")] private static extern int open(string path, int flags);
	[DllImport("libc")] private static extern int close(int fd);

	/// <summary>
	/// Linux values: O_RDWR 2 and O_NOCTTY 0x100, so neither end becomes the test process's
	/// controlling terminal.
	/// </summary>
	private const int ReadWriteNoTty = 0x102; //O_RDWR | O_NOCTTY

	//the master; port is the path of the other end
	public static FileStream Open(out string port)
	{
		int master = posix_openpt(ReadWriteNoTty);
		// The other end can be opened only after grantpt and unlockpt.
		Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
		// ptsname returns a shared buffer; the path is copied out at once.
		port = Marshal.PtrToStringAnsi(ptsname(master));
		// The stream owns the descriptor, so disposing it closes the master; a buffer size of 1
		// writes each byte straight through.
		return new FileStream(new SafeFileHandle((IntPtr)master, true), FileAccess.ReadWrite, 1);
	}

	//opens and closes the other end once
	public static void Touch(string port)
	{
		int end = open(port, ReadWriteNoTty);
		// A failed open is ignored.
		if (end >= 0) close(end);
	}
}
