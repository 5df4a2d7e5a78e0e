// Stand-in for the host's plug-in API (AlnoZa.AppFxApi): the interfaces, names and helper that
// the plug-in uses, with only the members it calls.
using System;

namespace AlnoZa.AppFxApi
{
	public interface ILogWriter
	{
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsErrorEnabled { get; }
		void Debug(string message);
		void Info(string message);
		void Error(string message);
	}

	public interface IPropsCache
	{
		int GetInt(string name);
		string GetString(string name);
		bool GetBool(string name);
		void Set(string name, object value);
	}

	public interface IPropsSaveToHelper
	{
		void AddStorableValue(string name, object defaultValue);
	}

	public interface ILocalizedFormList
	{
	}

	public interface IPropMan
	{
	}

	public static class Defs
	{
		public enum ACT
		{
			SET_PRESETS,
			MAIN_FORM_LOADED,
			EXPORT_BUTTON_CLICK,
			PASTE_DATA,
			CONVERSION_SET_SIZE
		}

		public enum PN
		{
			BURNER_INDEX,
			ICM_OBJECT,
			CONVERSION_DONE,
			OUTPUT_FOLDER,
			USE_PAL,
			KEEP_SOURCE_FILES
		}
	}

	public static class Helper<T>
	{
		public static T StringToEnum(string name)
		{
			return (T)Enum.Parse(typeof(T), name);
		}
	}
}
