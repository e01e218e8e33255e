/*
 * Counts the true and false values written to the write-only Entry property in two counters, which
 * only Reset sets back to zero.
 */
namespace Alleza.Tool
{
	public class AstBoolCount
	{
		private	int mintTrueCount;
		private	int mintFalseCount;

		public void Reset()
		{
			mintTrueCount=0;
			mintFalseCount=0;
		}

		public bool Entry
		{
			set
			{
				if (value)
				{
					mintTrueCount++;
				}
				else
				{
					mintFalseCount++;
				}
			}
		}

		public int TrueCount
		{
			get{return mintTrueCount;}
		}

		public int FalseCount
		{
			get{return mintFalseCount;}
		}
	}
}
