using System;
using System.Runtime.InteropServices;

using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;

namespace LansaRel.Admin
{
	/// <summary>
	/// The data object the snap-in hands to the console for a scope node, a result row or a
	/// multi-selection. The console only passes it back; the snap-in reads the node or the row
	/// from it, so no clipboard format is offered.
	/// </summary>
	public class DataObject : IDataObject
	{
		/// <summary>
		/// Cookie the console passes for a selection of several result rows.
		/// </summary>
		public const int MMC_MULTI_SELECT_COOKIE = -2;

		const uint E_NOTIMPL = 0x80004001;
		const uint DV_E_FORMATETC = 0x80040064;

		/// <summary>
		/// Scope node (scope items only).
		/// </summary>
		public BaseNode m_Node;
		/// <summary>
		/// Result row (single result items only).
		/// </summary>
		public ResultItem m_ResultData;
		public int m_Cookie;
		public CCT m_Type;

		public DataObject(int cookie, CCT type, BaseNode node, ResultItem resultData)
		{
			m_Cookie = cookie;
			m_Type = type;
			m_Node = node;
			m_ResultData = resultData;
		}

		public bool IsMultiSelect
		{
			get { return m_Cookie == MMC_MULTI_SELECT_COOKIE; }
		}

		public uint GetData(ref FORMATETC pFE, ref STGMEDIUM pStgMedium) { return DV_E_FORMATETC; }
		public uint GetDataHere(ref FORMATETC pFormatetc, ref STGMEDIUM pmedium) { return DV_E_FORMATETC; }
		public uint QueryGetData(ref FORMATETC pFormatetc) { return DV_E_FORMATETC; }
		public uint GetCanonicalFormatEtc(int pFormatetcIn, ref int pFormatetcOut) { return E_NOTIMPL; }
		public uint SetData(ref FORMATETC pFE, ref STGMEDIUM pStgMedium, int fRelease) { return E_NOTIMPL; }
		public uint EnumFormatEtc(int dwDirection, IntPtr ppenumFormatetc) { return E_NOTIMPL; }
		public uint DAdvise(int pFE, uint advf, object ppAdviseSink, ref uint pdwConnection) { return E_NOTIMPL; }
		public uint DUnadvise(uint dwConnection) { return E_NOTIMPL; }
		public uint EnumDAdvise(ref object ppEnumAdvise) { return E_NOTIMPL; }
	}
}
