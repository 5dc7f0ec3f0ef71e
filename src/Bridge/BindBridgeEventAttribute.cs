/*
 * Marks a method with an event name string that is set once in the constructor and is read-only
 * afterward.
 */
namespace Bridge
{
	using System;

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class BindBridgeEventAttribute : Attribute
	{
		private string eventName;

		public BindBridgeEventAttribute(string eventName)
		{
			this.eventName = eventName;
		}

		public string EventName
		{
			get
			{
				return this.eventName;
			}
		}
	}
}
