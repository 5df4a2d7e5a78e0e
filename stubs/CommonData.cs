// Stand-in for the host's text resources (AlnoZa.Resources.CommonData), in English only.
namespace AlnoZa.Resources
{
	public static class CommonData
	{
		public static string CreateDVD = "Create DVD";
		public static string OccupiedSpace = "Occupied space:";
		public static string Dvd = "DVD";
		public static string DvdDl = "DVD DL";
		public static string DvdCreated = "The DVD folder is ready.";
		public static string ConversionError = "The DVD could not be made.";
		public static string AfterDvdCreation = "After the DVD is made";
		public static string StartBurner = "Start the disc burner with the DVD folder";
		public static string StartBurnerExtra = "Start the disc burner with the DVD folder and its extra option";
		public static string DontStartBurner = "Don't start the disc burner";
		public static string Ok = "OK";
		public static string Cancel = "Cancel";
	}
}
