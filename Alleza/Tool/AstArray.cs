/*
 * Makes a copy of an int, string or object array at a new length, keeping the leading elements and
 * either padding or cutting off the rest. The three overloads differ only in element type.
 */
using System;

namespace Alleza.Tool
{
	public class AstArray
	{
		public static int[] ConvertArrayLength(int[] targetArray, int newLength)
		{
			int[] newArray=new int[newLength];
			if (targetArray==null)
			{
				return newArray;
			}
			// Copies the smaller of the two lengths: [1,2,3] at length 5 gives [1,2,3,0,0], and at
			// length 2 gives [1,2]. Padded string and object slots stay null.
			if(newLength>=targetArray.Length)
			{
				Array.Copy(targetArray,newArray,targetArray.Length);
			}
			else 
			{
				Array.Copy(targetArray,newArray,newLength);
			}
			return newArray;
		}

		public static string[] ConvertArrayLength(string[] targetArray, int newLength)
		{
			string[] newArray=new string[newLength];
			if (targetArray==null)
			{
				return newArray;
			}
			if(newLength>=targetArray.Length)
			{
				Array.Copy(targetArray,newArray,targetArray.Length);
			}
			else 
			{
				Array.Copy(targetArray,newArray,newLength);
			}
			return newArray;
		}

		public static object[] ConvertArrayLength(object[] targetArray, int newLength)
		{
			object[] newArray=new object[newLength];
			if (targetArray==null)
			{
				return newArray;
			}
			if(newLength>=targetArray.Length)
			{
				Array.Copy(targetArray,newArray,targetArray.Length);
			}
			else 
			{
				Array.Copy(targetArray,newArray,newLength);
			}
			return newArray;
		}
	}
}
