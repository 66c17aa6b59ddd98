// Part of the controller stand-in: its command line. It opens the serial port, answers on it as the controller,
// and sends to the program each line typed on its standard input.
using System;
using System.IO.Ports;
using System.Threading;

public static class ControllerProgram
{
	public static int Main(string[] args)
	{
		if (args.Length != 4)
		{
			Console.Error.WriteLine("usage: Controller <serial port> <platform> <firmware> <folder for downloaded images>");
			Console.Error.WriteLine("  e.g. Controller /tmp/rplus-a OpenCM7.0 3 /tmp/rplus-images");
			return 2;
		}
		SerialPort port = new SerialPort(args[0], 57600);
		port.Open();
		ControllerDevice device = new ControllerDevice(port.BaseStream, args[1], args[2], args[3], Console.Out);
		Console.WriteLine(args[1] + " firmware " + args[2] + " on " + args[0] + "; lines typed here go to the program");
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				device.Send(line + "\n");
		}) { IsBackground = true }.Start();
		device.Run();
		return 0;
	}
}
