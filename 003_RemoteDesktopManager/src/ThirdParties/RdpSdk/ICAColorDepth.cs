namespace WFICALib
{
	//
	// Summary:
	//     Represents the remote session color depth.
	public enum ICAColorDepth
	{
		//
		// Summary:
		//     16-color display.
		Color16 = 1,
		//
		// Summary:
		//     256-color display.
		Color256 = 2,
		//
		// Summary:
		//     16-bit color display.
		Color16Bit = 4,
		//
		// Summary:
		//     24-bit color display.
		Color24Bit = 8
	}
}
