using System;
using System.Windows.Forms;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// Edits one disposal setting: offset and its unit, base date, a specified date, whether the
	/// disposal manager is told, and for an info whether it inherits the record's disposal. Each
	/// change the user makes is reported by name ("offset", "offsetType", "baseDate",
	/// "specificDate", "AutoDisposal", "Inherited") and value text; values set from code are not.
	/// </summary>
	internal class DisposalVeiw : UserControl
	{
		public delegate void ValueChange(string name, string value);

		private ValueChange valueChange;
		private bool setting;
		private NumericUpDown offset = new NumericUpDown();
		private ComboBox offsetType = new ComboBox(), baseDate = new ComboBox();
		private DateTimePicker specificDate = new DateTimePicker();
		private CheckBox autoDisposal = new CheckBox(), inherited = new CheckBox();

		public DisposalVeiw(ValueChange valueChange)
		{
			this.valueChange = valueChange;
			offset.Maximum = 10000;
			offsetType.DropDownStyle = baseDate.DropDownStyle = ComboBoxStyle.DropDownList;
			offsetType.Items.AddRange(Enum.GetNames(typeof(DisposalData.eOffsetType)));
			baseDate.Items.AddRange(Enum.GetNames(typeof(DisposalData.eBaseDate)));
			autoDisposal.Text = "Notify the disposal manager";
			inherited.Text = "Inherit the record's disposal";
			int y = 8;
			foreach (Control c in new Control[] { inherited, offset, offsetType, baseDate, specificDate, autoDisposal })
			{
				c.SetBounds(8, y, 220, 21);
				y += 28;
				Controls.Add(c);
			}
			offset.ValueChanged += delegate { Report("offset", offset.Value.ToString()); };
			offsetType.SelectedIndexChanged += delegate { Report("offsetType", offsetType.Text); };
			baseDate.SelectedIndexChanged += delegate { Report("baseDate", baseDate.Text); };
			specificDate.ValueChanged += delegate { Report("specificDate", specificDate.Value.ToString()); };
			autoDisposal.CheckedChanged += delegate { Report("AutoDisposal", autoDisposal.Checked.ToString()); };
			inherited.CheckedChanged += delegate { Report("Inherited", inherited.Checked.ToString()); };
		}

		private void Report(string name, string value)
		{
			if (!setting)
				valueChange(name, value);
		}

		private void Set(MethodInvoker set)
		{
			setting = true;
			try { set(); }
			finally { setting = false; }
		}

		public bool IsRecord
		{
			set { inherited.Visible = !value; }
		}

		public int Offset
		{
			set { Set(delegate { offset.Value = value; }); }
		}

		public DisposalData.eOffsetType OffsetType
		{
			set { Set(delegate { offsetType.Text = value.ToString(); }); }
		}

		public DisposalData.eBaseDate BaseDate
		{
			set { Set(delegate { baseDate.Text = value.ToString(); }); }
		}

		public bool DisposalManager
		{
			set { Set(delegate { autoDisposal.Checked = value; }); }
		}

		public DateTime SpecifiedDate
		{
			set { Set(delegate { specificDate.Value = value; }); }
		}

		/// <summary>
		/// An inherited disposal has no settings of its own to edit.
		/// </summary>
		public bool DisposalInherited
		{
			set
			{
				Set(delegate { inherited.Checked = value; });
				offset.Enabled = offsetType.Enabled = baseDate.Enabled = specificDate.Enabled = autoDisposal.Enabled = !value;
			}
		}
	}
}
