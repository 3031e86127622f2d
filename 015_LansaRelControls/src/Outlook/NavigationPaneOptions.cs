using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace LansaRel.Controls.Outlook
{
	/// <summary>
	/// The Navigation Pane Options dialog: the pane's buttons in their order, checked when
	/// visible, with Move Up and Move Down. Items takes the pane's list and, after OK, gives a new
	/// list in the chosen order (the pane clears its own list before taking it back).
	/// </summary>
	internal class NavigationPaneOptions : Form
	{
		private CheckedListBox list = new CheckedListBox();
		private Button up = new Button(), down = new Button(), ok = new Button(), cancel = new Button();

		public NavigationPaneOptions()
		{
			Text = "Navigation Pane Options";
			ClientSize = new Size(300, 220);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			list.SetBounds(8, 8, 196, 176);
			list.CheckOnClick = true;
			up.Text = "Move &Up"; down.Text = "Move &Down"; ok.Text = "OK"; cancel.Text = "Cancel";
			up.SetBounds(212, 8, 80, 23); down.SetBounds(212, 36, 80, 23);
			ok.SetBounds(136, 190, 75, 23); cancel.SetBounds(217, 190, 75, 23);
			ok.DialogResult = DialogResult.OK; cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok; CancelButton = cancel;
			up.Click += delegate { Move(-1); };
			down.Click += delegate { Move(1); };
			Controls.AddRange(new Control[] { list, up, down, ok, cancel });
		}

		private void Move(int by)
		{
			int from = list.SelectedIndex, to = from + by;
			if (from < 0 || to < 0 || to >= list.Items.Count)
				return;
			object item = list.Items[from];
			bool visible = list.GetItemChecked(from);
			list.Items.RemoveAt(from);
			list.Items.Insert(to, item);
			list.SetItemChecked(to, visible);
			list.SelectedIndex = to;
		}

		public ArrayList Items
		{
			get
			{
				ArrayList items = new ArrayList();
				for (int i = 0; i < list.Items.Count; i++)
				{
					NavigationPane.Item item = ((Entry)list.Items[i]).Item;
					item.Visible = list.GetItemChecked(i);
					items.Add(item);
				}
				return items;
			}
			set
			{
				list.Items.Clear();
				foreach (NavigationPane.Item item in value)
					list.Items.Add(new Entry(item), item.Visible);
			}
		}

		private class Entry
		{
			public NavigationPane.Item Item;
			public Entry(NavigationPane.Item item) { Item = item; }
			public override string ToString() { return Item.Title; }
		}
	}
}
