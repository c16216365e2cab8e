public enum MessengerMode
{
	/// <summary>
	/// Makes OnBroadcasting throw for an event that nobody listens to; it is
	/// MessengerInternal.DEFAULT_MODE.
	/// </summary>
	REQUIRE_LISTENER,
	DONT_REQUIRE_LISTENER,
}
