/*
 * Marks a class with an interface Type that is set once in the constructor; at most one is allowed
 * per class, and derived classes inherit it.
 */
namespace Bridge
{
	using System;

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class BindBridgeInterfaceAttribute : Attribute
	{
		private Type interfaceType;

		public BindBridgeInterfaceAttribute(Type interfaceType)
		{
			this.interfaceType = interfaceType;
		}

		public Type InterfaceType
		{
			get
			{
				return this.interfaceType;
			}
		}
	}
}
