/*
 * Parameterless method marker carrying no data, allowed once per method and inherited by
 * overrides.
 */
namespace Bridge
{
	using System;

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class BindBridgeUnsubscribeAttribute : Attribute
	{
		public BindBridgeUnsubscribeAttribute()
		{
		}
	}
}
