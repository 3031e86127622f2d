// Stand-in for Redemption's SafeMailItem (Interop.Redemption): a mail item's sender, recipients,
// attachments and MAPI fields read without Outlook's security prompt. It reads the Outlook
// stand-in's item: PR_INTERNET_MESSAGE_ID is the Message-ID header; a named property (from
// GetIDsFromNames) is the item's user property of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public interface IAttachment
	{
		string FileName { get; }
		void SaveAsFile(string Path);
	}

	public interface IAttachments
	{
		int Count { get; }
		IAttachment this[object Index] { get; }
		IAttachment get__Item(object Index);
	}

	public class AddressEntry
	{
		public string Name { get; internal set; }
		public string Address { get; internal set; }
	}

	public class SafeMailItem
	{
		/// <summary>
		/// The GUID argument is ignored, so one name under two property sets gives one tag; in MAPI
		/// a named property is keyed by its set GUID together with its name.
		/// </summary>
		private const int PR_INTERNET_MESSAGE_ID = 0x1035001E;
		private static List<string> names = new List<string>();

		public object Item { get; set; }

		private MailItem Mail { get { return (MailItem)Item; } }

		public AddressEntry Sender
		{
			get { return Mail.message.From.Count == 0 ? null : new AddressEntry { Name = Mail.Sender.Name, Address = Mail.Sender.Address }; }
		}
		public string SenderEmailAddress { get { return Mail.SenderEmailAddress; } }
		public string To { get { return Mail.To; } }
		public string CC { get { return Mail.CC; } }
		public IAttachments Attachments { get { return new SafeAttachments(Mail.Attachments); } }
		public SafeFields Fields { get { return new SafeFields(this); } }

		public object get_Fields(int PropTag)
		{
			if (PropTag == PR_INTERNET_MESSAGE_ID)
				return Mail.message.MessageId == null ? null : "<" + Mail.message.MessageId + ">";
			int index = (PropTag >> 16) - 0x8000;
			if (index >= 0 && index < names.Count)
			{
				UserProperty p = Mail.UserProperties.Find(names[index], null);
				return p != null ? p.Value : Mail.message.Headers["X-User-Property-" + names[index]];
			}
			return null;
		}

		/// <summary>The tag of a named property (type bits clear); the same name gives the same tag.</summary>
		public int GetIDsFromNames(string GUID, string ID)
		{
			lock (names)
			{
				if (!names.Contains(ID))
					names.Add(ID);
				return (0x8000 + names.IndexOf(ID)) << 16;
			}
		}

		public void SaveAs(string Path, object Type)
		{
			Mail.SaveAs(Path, Type);
		}

		public class SafeFields
		{
			private SafeMailItem item;
			internal SafeFields(SafeMailItem item) { this.item = item; }
			public object this[int PropTag] { get { return item.get_Fields(PropTag); } }
		}

		private class SafeAttachments : IAttachments
		{
			private Attachments attachments;
			internal SafeAttachments(Attachments attachments) { this.attachments = attachments; }
			public int Count { get { return attachments.Count; } }
			public IAttachment this[object Index] { get { return get__Item(Index); } }
			public IAttachment get__Item(object Index) { return new SafeAttachment(attachments[Index]); }
		}

		private class SafeAttachment : IAttachment
		{
			private Attachment attachment;
			internal SafeAttachment(Attachment attachment) { this.attachment = attachment; }
			public string FileName { get { return attachment.FileName; } }
			public void SaveAsFile(string Path) { attachment.SaveAsFile(Path); }
		}
	}

	public class SafeMailItemClass : SafeMailItem { }
}
