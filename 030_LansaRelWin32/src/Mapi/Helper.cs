using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Mapi
{
	/// <summary>
	/// Sends a mail with attachments through Simple MAPI, showing the mail client's dialog.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The field order and the ANSI strings follow Simple MAPI's MapiMessage. Being a class, it
		/// is passed to the call as a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		class MapiMessage
		{
			public int reserved;
			public string subject;
			public string noteText;
			public string messageType;
			public string dateReceived;
			public string conversationID;
			public int flags;
			public IntPtr originator;
			public int recipCount;
			public IntPtr recips;
			public int fileCount;
			public IntPtr files;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		class MapiRecipDesc
		{
			public int reserved;
			public int recipClass;
			public string name;
			public string address;
			public int eIDSize;
			public IntPtr entryID;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		class MapiFileDesc
		{
			public int reserved;
			public int flags;
			/// <summary>
			/// -1 leaves the attachment out of the body text rather than placing it at a character
			/// position.
			/// </summary>
			public int position = -1;
			public string path;
			public string name;
			public IntPtr type;
		}

		[DllImport("mapi32", CharSet = CharSet.Ansi)]
		static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

		const int MAPI_TO = 1;
		const int MAPI_CC = 2;
		const int MAPI_LOGON_UI = 0x00000001;
		const int MAPI_DIALOG = 0x00000008;

		/// <summary>
		/// Neither list is cleared by Send, so a second Send on the same Helper goes again to the
		/// same recipients with the same files.
		/// </summary>
		ArrayList recipients = new ArrayList();
		ArrayList attachments = new ArrayList();

		public void Attach(string path)
		{
			MapiFileDesc file = new MapiFileDesc();
			file.path = path;
			file.name = System.IO.Path.GetFileName(path);
			attachments.Add(file);
		}

		public void AddRecip(string name, string address, bool cc)
		{
			MapiRecipDesc recipient = new MapiRecipDesc();
			// When cc is false, the recipient goes on the To line.
			recipient.recipClass = cc ? MAPI_CC : MAPI_TO;
			recipient.name = name;
			recipient.address = address;
			recipients.Add(recipient);
		}

		/// <summary>
		/// True when the mail was sent.
		/// </summary>
		public bool Send(string subject, string body)
		{
			MapiMessage message = new MapiMessage();
			message.subject = subject;
			message.noteText = body;
			message.recipCount = recipients.Count;
			message.recips = ToArray(recipients, typeof(MapiRecipDesc));
			message.fileCount = attachments.Count;
			message.files = ToArray(attachments, typeof(MapiFileDesc));
			try
			{
				// MAPI_DIALOG opens the mail client's compose window, and MAPI_LOGON_UI lets it
				// ask for a logon. Any nonzero code gives false, including the user cancelling.
				return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0) == 0;
			}
			finally
			{
				// The counts are read again here. They match those used by ToArray because nothing
				// adds to the lists between the two calls.
				Free(message.recips, recipients.Count, typeof(MapiRecipDesc));
				Free(message.files, attachments.Count, typeof(MapiFileDesc));
			}
		}

		/// <summary>
		/// Returns a null pointer for an empty list, which Free skips. Entries are packed back to
		/// back: three 24-byte recipients, as in a 32-bit process, take 72 bytes at offsets 0, 24
		/// and 48.
		/// </summary>
		static IntPtr ToArray(ArrayList items, Type type)
		{
			if (items.Count == 0)
				return IntPtr.Zero;
			int size = Marshal.SizeOf(type);
			IntPtr array = Marshal.AllocHGlobal(size * items.Count);
			for (int i = 0; i < items.Count; i++)
				Marshal.StructureToPtr(items[i], new IntPtr(array.ToInt64() + i * size), false);
			return array;
		}

		/// <summary>
		/// count must be the one used to build the array. DestroyStructure frees the ANSI strings
		/// that StructureToPtr allocated, and only then is the block freed.
		/// </summary>
		static void Free(IntPtr array, int count, Type type)
		{
			if (array == IntPtr.Zero)
				return;
			int size = Marshal.SizeOf(type);
			for (int i = 0; i < count; i++)
				Marshal.DestroyStructure(new IntPtr(array.ToInt64() + i * size), type);
			Marshal.FreeHGlobal(array);
		}
	}
}
