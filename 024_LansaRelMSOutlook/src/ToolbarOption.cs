/*
 * Stores a toolbar's placement and round-trips it as the colon-separated text
 * "RowIndex:Left:Top:Position:Visible" that ToString writes.
 */
using System;

namespace LansaRel.MSOutlook
{
	public struct ToolbarOption
	{
		public int RowIndex;
		public int Left;
		public int Top;
		public int Position;
		public int Visible;

		public ToolbarOption(string options)
		{
			RowIndex = 0;
			Left = 0;
			Top = 0;
			Position = 1;
			Visible = 1;

			if(options != null){
				string[] optionArray = options.Split(':');
				// Null or any other part count keeps the defaults; a parse failure keeps the
				// fields read before it, and Visible is 0 only for "0".
				if(optionArray.Length == 5){
					try{
						RowIndex = Convert.ToInt16(optionArray[0]);
						Left = Convert.ToInt16(optionArray[1]);
						Top = Convert.ToInt32(optionArray[2]);
						Position = Convert.ToInt16(optionArray[3]);
						Visible = (optionArray[4] == "0") ? 0 : 1;
					}
					catch{
						// Stay in Initiailzed Status..
					}
				}
			}
		}
		
		public override string ToString()
		{
			return RowIndex + ":" + Left + ":" + Top + ":" + Position + ":" + Visible;
		}
	}
}
