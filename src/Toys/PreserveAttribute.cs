using System;

namespace Toys
{
	/// <summary>
	/// Marks classes, methods and properties that code stripping must keep, since they are reached
	/// from outside the assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
	public sealed class PreserveAttribute : Attribute
	{
	}
}
