// Stand-in for the host program's own part that it hands in to Init: a logger that writes to the
// console and a settings store kept in a dictionary.
using System;
using System.Collections.Generic;
using AlnoZa.AppFxApi;

namespace Host
{
	public class ConsoleLog : ILogWriter
	{
		public bool IsDebugEnabled { get { return true; } }
		public bool IsInfoEnabled { get { return true; } }
		public bool IsErrorEnabled { get { return true; } }

		public void Debug(string message)
		{
			Console.WriteLine("DEBUG " + message);
		}

		public void Info(string message)
		{
			Console.WriteLine("INFO " + message);
		}

		public void Error(string message)
		{
			Console.WriteLine("ERROR " + message);
		}
	}

	public class Settings : IPropsCache, IPropsSaveToHelper
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public int GetInt(string name)
		{
			return Convert.ToInt32(Get(name));
		}

		public string GetString(string name)
		{
			return Convert.ToString(Get(name));
		}

		public bool GetBool(string name)
		{
			return Convert.ToBoolean(Get(name));
		}

		public void Set(string name, object value)
		{
			values[name] = value;
		}

		public void AddStorableValue(string name, object defaultValue)
		{
			if (!values.ContainsKey(name))
			{
				values[name] = defaultValue;
			}
		}

		private object Get(string name)
		{
			object value;
			values.TryGetValue(name, out value);
			return value;
		}
	}
}
