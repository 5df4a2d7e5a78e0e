// Stand-in for the host's conversion presets (AlnoZa.Presets).
using System.Collections.Generic;

namespace AlnoZa.Presets
{
	public class Preset
	{
		public string Name;

		public override string ToString()
		{
			return Name;
		}
	}

	public class PresetCollection : List<Preset>
	{
	}
}
