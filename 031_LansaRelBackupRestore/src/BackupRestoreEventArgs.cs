/*
 * Carries progress for one backup or restore step: the item's name, its zero-based position and
 * the total count.
 */
using System;

namespace LansaRel.BackupRestore
{
	public class BackupRestoreEventArgs : EventArgs
	{
		public string Name;
		public int Current, Total, Cancel;

		public BackupRestoreEventArgs(string name, int current, int total)
		{
			Name = name;
			Current = current;
			Total = total;
		}
	}
}
