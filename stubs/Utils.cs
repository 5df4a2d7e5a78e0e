// Stand-ins for the host's utilities (AlnoZa.Utils): the finish sound (a device, so only written
// to the console), the registry reader over Microsoft.Win32.Registry and the known programs.
using System;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
	public static class Functions
	{
		public enum FinishSound
		{
			Complete,
			Error
		}

		public static void PlayFinishSound(FinishSound sound)
		{
			Console.WriteLine("finish sound: " + sound);
		}
	}

	public class Regedit
	{
		// Only the hive the plug-in reads.
		public enum HKEY
		{
			HKEY_LOCAL_MACHINE
		}

		private readonly RegistryKey key;

		public Regedit(string subKey, HKEY hive, bool writable)
		{
			key = Registry.LocalMachine.OpenSubKey(subKey, writable);
		}

		// Reads valueName from the subkey named subKey; a missing key throws.
		public object GetValue(string subKey, string valueName)
		{
			using (RegistryKey sub = key.OpenSubKey(subKey))
			{
				return sub.GetValue(valueName);
			}
		}
	}

	public static class Programs
	{
		public const string APP_PATHS_REG_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

		public enum ID
		{
			FreeDiscBurner
		}
	}
}
