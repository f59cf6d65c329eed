/*
 * Finds the largest member in a list of enum values using Comparer<T>.Default; ties keep the
 * earliest, and a non-enum type or an empty list throws.
 */
using System;
using System.Collections.Generic;

namespace RalsaRo.Util
{
	public class EnumUtilities
	{
		public static T GetHighestEnumValue<T>(List<T> enumList)
		{
			if(!typeof(T).IsEnum)
				throw new ArgumentException("T must be an enumerated type");

			if(enumList == null || enumList.Count == 0)
				throw new ArgumentException("The enum list is empty or null.");

			T max = enumList[0];
			foreach (var val in enumList)
			{
				if (Comparer<T>.Default.Compare(val, max) > 0)
					max = val;
			}
			return max;
		}
	}
}
