/*
 * Marker attributes; SoftwareAttribute carries a settable Blocked flag.
 */
using System;

namespace Jalbetor.Utils
{
	public class HardwareAttribute : Attribute
	{ }

	public class SoftwareAttribute : Attribute
	{
		public bool Blocked { set; get; }
	}
}
