public static class Energy
{
	// A vGood (not an in-game item) that makes energy infinite while its count is above zero.
	public const string INFINITE_ENERGY_KEY = "InfiniteEnergy";
}
