/*
 * Method marker with no data: only its presence on a method conveys anything.
 */
namespace Bridge
{
	using System;

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class BindBridgeSubscribeAttribute : Attribute
	{

		public BindBridgeSubscribeAttribute()
		{
		}
	}
}
