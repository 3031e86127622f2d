// Stand-in for the Windows object picker dialog (objsel.dll, coclass DsObjectPicker), which
// DirectoryObjectPicker drives through IDsObjectPicker. It lists this machine's users
// (/etc/passwd) and groups (/etc/group) and hands the chosen ones back the way the picker does:
// a data object whose CFSTR_DSOP_DS_SELECTION_LIST block holds one DS_SELECTION per account,
// each with an ADsPath "LDAP://<SID=hex>". Accounts get the Unix SIDs S-1-22-1-uid (users) and
// S-1-22-2-gid (groups). Built into LansaRel.Controls, as IDsObjectPicker is private to it.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using LansaRel.Win32.Shell;

namespace LansaRel.Controls
{
	public partial class DirectoryObjectPicker
	{
		class DsObjectPicker : IDsObjectPicker
		{
			private bool multiSelect;

			public UInt32 Initialize(ref DSOP_INIT_INFO pInitInfo)
			{
				multiSelect = (pInitInfo.flOptions & (uint)DSOP_FLAG.MULTISELECT) != 0;
				return 0;
			}

			public UInt32 InvokeDialog(IntPtr hwndParent, out IntPtr ppdoSelections)
			{
				ppdoSelections = IntPtr.Zero;
				using (Form form = new Form())
				{
					ListView list = new ListView();
					list.View = View.Details;
					list.FullRowSelect = true;
					list.MultiSelect = multiSelect;
					list.Dock = DockStyle.Fill;
					list.Columns.Add("Name", 200);
					list.Columns.Add("Type", 80);
					AddAccounts(list, "/etc/passwd", "User", 1);
					AddAccounts(list, "/etc/group", "Group", 2);

					Button ok = new Button(), cancel = new Button();
					ok.Text = "OK"; ok.DialogResult = DialogResult.OK; ok.Dock = DockStyle.Right;
					cancel.Text = "Cancel"; cancel.DialogResult = DialogResult.Cancel; cancel.Dock = DockStyle.Right;
					Panel buttons = new Panel();
					buttons.Height = 28; buttons.Dock = DockStyle.Bottom;
					buttons.Controls.Add(ok); buttons.Controls.Add(cancel);

					form.Text = "Select Users or Groups";
					form.ClientSize = new System.Drawing.Size(320, 360);
					form.StartPosition = FormStartPosition.CenterParent;
					form.Controls.Add(list);
					form.Controls.Add(buttons);
					form.AcceptButton = ok; form.CancelButton = cancel;

					if (form.ShowDialog(Control.FromHandle(hwndParent)) != DialogResult.OK || list.SelectedItems.Count == 0)
						return 1; // S_FALSE: nothing chosen
					ArrayList chosen = new ArrayList();
					foreach (ListViewItem item in list.SelectedItems)
						chosen.Add(item.Tag);
					ppdoSelections = Marshal.GetIUnknownForObject(new SelectionData(chosen));
					return 0;
				}
			}

			/// <summary>
			/// One row per account line "name:x:id:..." of the file; the tag is its DS_SELECTION.
			/// </summary>
			private static void AddAccounts(ListView list, string file, string type, int kind)
			{
				if (!File.Exists(file))
					return;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] f = line.Split(':');
					uint id;
					if (f.Length < 3 || !UInt32.TryParse(f[2], out id))
						continue;
					DS_SELECTION sel = new DS_SELECTION();
					sel.pwzName = f[0];
					sel.pwzClass = type.ToLower();
					sel.pwzADsPath = "LDAP://<SID=" + SidHex(kind, id) + ">";
					ListViewItem item = new ListViewItem(new string[] { f[0], type });
					item.Tag = sel;
					list.Items.Add(item);
				}
			}

			/// <summary>
			/// Binary SID S-1-22-kind-id in hex: revision 1, two sub-authorities, authority 22
			/// (six bytes, big-endian), then the sub-authorities little-endian.
			/// </summary>
			private static string SidHex(int kind, uint id)
			{
				StringBuilder hex = new StringBuilder("0102000000000016");
				foreach (uint sub in new uint[] { (uint)kind, id })
					foreach (byte b in BitConverter.GetBytes(sub))
						hex.Append(b.ToString("X2"));
				return hex.ToString();
			}
		}

		/// <summary>
		/// The picker's result: GetData gives a DS_SELECTION_LIST in an HGLOBAL.
		/// </summary>
		class SelectionData : LansaRel.Win32.Shell.IDataObject
		{
			private const uint E_NOTIMPL = 0x80004001;
			private ArrayList selections;

			public SelectionData(ArrayList selections)
			{
				this.selections = selections;
			}

			public UInt32 GetData(ref FORMATETC pFE, ref STGMEDIUM pStgMedium)
			{
				int size = Marshal.SizeOf(typeof(DS_SELECTION));
				IntPtr block = Marshal.AllocHGlobal(8 + size * selections.Count);
				Marshal.WriteInt32(block, 0, selections.Count);
				Marshal.WriteInt32(block, 4, 0);
				for (int i = 0; i < selections.Count; i++)
					Marshal.StructureToPtr(selections[i], new IntPtr(block.ToInt64() + 8 + i * size), false);
				pStgMedium.tymed = (uint)TYMED.TYMED_HGLOBAL;
				pStgMedium.hGlobal = block;
				pStgMedium.pUnkForRelease = IntPtr.Zero;
				return 0;
			}

			public UInt32 GetDataHere(ref FORMATETC pFormatetc, ref STGMEDIUM pmedium) { return E_NOTIMPL; }
			public UInt32 QueryGetData(ref FORMATETC pFormatetc) { return 0; }
			public UInt32 GetCanonicalFormatEtc(Int32 pFormatetcIn, ref Int32 pFormatetcOut) { return E_NOTIMPL; }
			public UInt32 SetData(ref FORMATETC pFE, ref STGMEDIUM pStgMedium, Int32 fRelease) { return E_NOTIMPL; }
			public UInt32 EnumFormatEtc(Int32 dwDirection, IntPtr ppenumFormatetc) { return E_NOTIMPL; }
			public UInt32 DAdvise(Int32 pFE, UInt32 advf, Object ppAdviseSink, ref UInt32 pdwConnection) { return E_NOTIMPL; }
			public UInt32 DUnadvise(UInt32 dwConnection) { return E_NOTIMPL; }
			public UInt32 EnumDAdvise(ref Object ppEnumAdvise) { return E_NOTIMPL; }
		}
	}
}
