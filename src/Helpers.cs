using System;

public static class Helpers {
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static long GetTimeStamp() {
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
