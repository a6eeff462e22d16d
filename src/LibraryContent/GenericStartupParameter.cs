/*
 * Wraps a typed value under a key; GetRawValue boxes it for the base class's converting getters,
 * and GetValueType reports T.
 */
using System;
using UnityEngine;

namespace LibraryContent
{
	public class GenericStartupParameter<T> : CommonStartupParameter
	{
		private T value;

		public T Value { get { return value; } }

		public GenericStartupParameter(string key, T value) : base(key)
		{
			this.value = value;
		}

		public override object GetRawValue()
		{
			return value;
		}

		public override System.Type GetValueType()
		{
			return typeof(T);
		}
	}
}
